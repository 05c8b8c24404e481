# The account (upper case) that the licensing service runs as on the licence server, as StartName.
param([string]$licenseServerFQDN, [string]$serviceName)
$r = New-Object 'System.Collections.Generic.Dictionary[string,string]'
$r['Message'] = ''
try {
    $service = Get-CimInstance Win32_Service -ComputerName $licenseServerFQDN -ErrorAction Stop |
        Where-Object { $_.Name -eq $serviceName -or $_.DisplayName -eq $serviceName } | Select-Object -First 1
    if (-not $service) { throw "Service '$serviceName' not found on $licenseServerFQDN" }
    $r['StartName'] = ([string]$service.StartName).ToUpperInvariant()
    $r['Result'] = 'Success'
} catch {
    $r['Result'] = 'Failed'; $r['Message'] = $_.Exception.Message
}
$r
