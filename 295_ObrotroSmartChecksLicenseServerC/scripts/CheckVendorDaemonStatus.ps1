# Whether the OBROTRO vendor daemon runs on the licence server.
param([string]$licenseServerFQDN, [string]$licenseServerPort)
$r = New-Object 'System.Collections.Generic.Dictionary[string,string]'
$r['Message'] = ''
try {
    $daemon = Get-CimInstance Win32_Process -ComputerName $licenseServerFQDN -Filter "Name='OBROTRO.exe'" -ErrorAction Stop
    if ($daemon) { $r['Result'] = 'Success' }
    else { $r['Result'] = 'Error'; $r['Message'] = "The vendor daemon of $licenseServerFQDN`:$licenseServerPort is not running" }
} catch {
    $r['Result'] = 'Failed'; $r['Message'] = $_.Exception.Message
}
$r
