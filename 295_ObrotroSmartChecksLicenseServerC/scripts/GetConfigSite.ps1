# Licence server settings of the site, from the site configuration service (Get-ConfigSite).
# Run by LicenseServerCheck from beside its assembly; emits one map with Result and Message.
$r = New-Object 'System.Collections.Generic.Dictionary[string,string]'
$r['Message'] = ''
try {
    $site = Get-ConfigSite -ErrorAction Stop
    foreach ($name in 'LicenseServerName', 'LicenseServerPort', 'LicenseServerUri', 'ProductCode', 'ProductEdition', 'LicensingModel') {
        $r[$name] = [string]$site.$name
    }
    $r['Result'] = 'Success'
} catch {
    $r['Result'] = 'Failed'; $r['Message'] = $_.Exception.Message
}
$r
