# Whether OBROTRO.opt sits beside the vendor daemon on the licence server (through its admin share).
param([string]$licenseServerFQDN)
$r = New-Object 'System.Collections.Generic.Dictionary[string,string]'
$r['Message'] = ''
try {
    $exe = (Get-CimInstance Win32_Process -ComputerName $licenseServerFQDN -Filter "Name='OBROTRO.exe'" -ErrorAction Stop |
        Select-Object -First 1).ExecutablePath
    if (-not $exe) { throw "The vendor daemon is not running on $licenseServerFQDN" }
    $dir = Split-Path $exe
    $r['OptFilePresent'] = [string](Test-Path ('\\' + $licenseServerFQDN + '\' + $dir.Substring(0, 1) + '$' + $dir.Substring(2) + '\OBROTRO.opt'))
    $r['Result'] = 'Success'
} catch {
    $r['Result'] = 'Failed'; $r['Message'] = $_.Exception.Message
}
$r
