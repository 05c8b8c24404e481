# Run by StoreFrontCheck.FindSiteCertificate: names the IIS site of the StoreFront deployment.
$result = New-Object 'System.Collections.Generic.Dictionary[string,string]'
try
{
    $deployment = Get-STFDeployment -ErrorAction Stop | Select-Object -First 1
    $site = Get-Website -ErrorAction Stop | Where-Object { $_.Id -eq $deployment.IISSiteId }
    if ($site)
    {
        $result['Result'] = 'Success'
        $result['SiteName'] = [string]$site.Name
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
