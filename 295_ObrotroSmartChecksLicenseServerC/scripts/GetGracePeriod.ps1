# Licensing grace period of the site, from the broker (Get-BrokerSite).
$r = New-Object 'System.Collections.Generic.Dictionary[string,string]'
$r['Message'] = ''
try {
    $site = Get-BrokerSite -ErrorAction Stop
    $r['LicensingGracePeriodActive'] = [string][bool]$site.LicensingGracePeriodActive
    $r['LicensingGraceHoursLeft'] = [string]$site.LicensingGraceHoursLeft
    $r['Result'] = 'Success'
} catch {
    $r['Result'] = 'Failed'; $r['Message'] = $_.Exception.Message
}
$r
