# Run by StoreFrontCheck.CheckSFInstalled: reports whether StoreFront is installed here, from the
# Windows uninstall entries. Where there is no registry (not Windows) it reports the exception.
$result = New-Object 'System.Collections.Generic.Dictionary[string,string]'
try
{
    $product = Get-ItemProperty 'HKLM:\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\*' -ErrorAction Stop |
        Where-Object { $_.DisplayName -like 'Obrotro StoreFront*' } | Select-Object -First 1
    if ($product)
    {
        $result['Result'] = 'Success'
        $result['Name'] = [string]$product.DisplayName
        $result['Version'] = [string]$product.DisplayVersion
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
