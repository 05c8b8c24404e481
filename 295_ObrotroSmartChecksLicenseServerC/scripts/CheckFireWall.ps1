# Which of the web service and licence server ports no enabled inbound allow rule opens, on the licence server.
param([string]$licenseServerFQDN, [string]$webServicePort, [string]$licenseServerPort)
$r = New-Object 'System.Collections.Generic.Dictionary[string,string]'
$r['Message'] = ''
try {
    $open = @(Get-NetFirewallRule -CimSession $licenseServerFQDN -Direction Inbound -Enabled True -Action Allow -ErrorAction Stop |
        Get-NetFirewallPortFilter | ForEach-Object { $_.LocalPort } | ForEach-Object { [string]$_ })
    $abnormal = @($webServicePort, $licenseServerPort | Where-Object { $open -notcontains $_ -and $open -notcontains 'Any' })
    if ($abnormal.Count -eq 0) { $r['Result'] = 'Success' }
    else {
        $r['Result'] = 'Error'
        $r['AbnormalPortListInFireWall'] = $abnormal -join ','
        $r['Message'] = 'No inbound firewall rule allows port ' + ($abnormal -join ', ')
    }
} catch {
    $r['Result'] = 'Failed'; $r['Message'] = $_.Exception.Message
}
$r
