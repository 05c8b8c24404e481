# Which of the web service and licence server ports no service listens on, on the licence server.
param([string]$licenseServerFQDN, [string]$webServicePort, [string]$licenseServerPort)
$r = New-Object 'System.Collections.Generic.Dictionary[string,string]'
$r['Message'] = ''
try {
    $listening = @(Get-NetTCPConnection -CimSession $licenseServerFQDN -State Listen -ErrorAction Stop | ForEach-Object { [string]$_.LocalPort })
    $abnormal = @($webServicePort, $licenseServerPort | Where-Object { $listening -notcontains $_ })
    if ($abnormal.Count -eq 0) { $r['Result'] = 'Success' }
    else {
        $r['Result'] = 'Error'
        $r['AbnormalServicePortList'] = $abnormal -join ','
        $r['Message'] = 'No service listens on port ' + ($abnormal -join ', ')
    }
} catch {
    $r['Result'] = 'Failed'; $r['Message'] = $_.Exception.Message
}
$r
