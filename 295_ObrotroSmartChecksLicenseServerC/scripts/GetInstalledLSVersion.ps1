# Version of the licence server's vendor daemon, as VersionInfo "Version: a.b.c.d build".
param([string]$licenseServerFQDN)
$r = New-Object 'System.Collections.Generic.Dictionary[string,string]'
$r['Message'] = ''
try {
    $exe = (Get-CimInstance Win32_Process -ComputerName $licenseServerFQDN -Filter "Name='OBROTRO.exe'" -ErrorAction Stop |
        Select-Object -First 1).ExecutablePath
    if (-not $exe) { throw "The vendor daemon is not running on $licenseServerFQDN" }
    $v = (Get-Item ('\\' + $licenseServerFQDN + '\' + $exe.Substring(0, 1) + '$' + $exe.Substring(2)) -ErrorAction Stop).VersionInfo
    $r['VersionInfo'] = "Version: $($v.FileMajorPart).$($v.FileMinorPart).$($v.FileBuildPart).$($v.FilePrivatePart) build"
    $r['Result'] = 'Success'
} catch {
    $r['Result'] = 'Failed'; $r['Message'] = $_.Exception.Message
}
$r
