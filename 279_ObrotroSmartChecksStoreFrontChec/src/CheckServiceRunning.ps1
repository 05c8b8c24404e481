# Run by StoreFrontCheck's service checks: reports the state of the Windows service -serviceName.
param([string]$serviceName)
$result = New-Object 'System.Collections.Generic.Dictionary[string,string]'
try
{
    $service = Get-Service -Name $serviceName -ErrorAction Stop
    $result['Result'] = 'Success'
    $result['State'] = [string]$service.Status
}
catch
{
    $result['Result'] = 'Exception'
    $result['Message'] = $_.Exception.Message
}
$result
