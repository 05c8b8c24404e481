# Run by StoreFrontCheck.GetBaseUrl: the deployment's base URL, the web.config files of its Web
# Receiver sites (ConfigPathList, separated by ';') and whether loopback is "On" in any of them.
$result = New-Object 'System.Collections.Generic.Dictionary[string,string]'
try
{
    $deployment = Get-STFDeployment -ErrorAction Stop | Select-Object -First 1
    if ($deployment)
    {
        $site = Get-Website -ErrorAction Stop | Where-Object { $_.Id -eq $deployment.IISSiteId }
        $configs = @(Get-WebApplication -Site $site.Name -ErrorAction Stop |
            ForEach-Object { Join-Path ([Environment]::ExpandEnvironmentVariables($_.PhysicalPath)) 'web.config' } |
            Where-Object { (Test-Path $_) -and (Select-String -Path $_ -Pattern '<webReceiver' -Quiet) })
        $loopbackOn = @($configs | Where-Object { Select-String -Path $_ -Pattern 'loopback="On"' -Quiet }).Count -gt 0
        $result['Result'] = 'Success'
        $result['BaseUrl'] = [string]$deployment.HostbaseUrl
        $result['LoopBackOn'] = [string]$loopbackOn
        $result['ConfigPathList'] = $configs -join ';'
    }
    else
    {
        $result['Result'] = 'Failed'
    }
}
catch
{
    $result['Result'] = 'Exception'
    $result['Message'] = $_.Exception.Message
}
$result
