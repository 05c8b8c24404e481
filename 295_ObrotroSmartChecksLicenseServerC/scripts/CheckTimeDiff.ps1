# Seconds between this machine's clock and the licence server's, as TimeDelta.
param([string]$licenseServerFQDN)
$r = New-Object 'System.Collections.Generic.Dictionary[string,string]'
$r['Message'] = ''
try {
    $remote = (Get-CimInstance Win32_OperatingSystem -ComputerName $licenseServerFQDN -ErrorAction Stop).LocalDateTime
    $r['TimeDelta'] = [string][int][math]::Abs(((Get-Date) - $remote).TotalSeconds)
    $r['Result'] = 'Success'
} catch {
    $r['Result'] = 'Failed'; $r['Message'] = $_.Exception.Message
}
$r
