# Run by StoreFrontCheck.GetAppPoolClrVersion: the CLR version of the IIS application pool -poolName.
param([string]$poolName)
$result = New-Object 'System.Collections.Generic.Dictionary[string,string]'
try
{
    Import-Module WebAdministration -ErrorAction Stop
    $pool = Get-Item ('IIS:\AppPools\' + $poolName) -ErrorAction Stop
    $result['Result'] = 'Success'
    $result['ClrVersion'] = [string]$pool.managedRuntimeVersion
}
catch
{
    $result['Result'] = 'Exception'
    $result['Message'] = $_.Exception.Message
}
$result
