# Run by StoreFrontCheck.CheckXMLPort: compares the XML service port in StoreFront's configuration
# (its first farm: ConfigPort and Transport) with the ports the Delivery Controller on this machine
# listens on (STFPort, STFTLSPort, from its XmlServicesPort and XmlServicesSslPort settings).
# Skipped where no Controller is installed here.
$result = New-Object 'System.Collections.Generic.Dictionary[string,string]'
try
{
    $controller = Get-ItemProperty 'HKLM:\SOFTWARE\Obrotro\DesktopServer' -ErrorAction SilentlyContinue
    if (-not $controller -or -not $controller.XmlServicesPort)
    {
        $result['Result'] = 'Skipped'
        $result['Message'] = 'No Delivery Controller on this machine'
    }
    else
    {
        $farm = (Get-STFStoreService -ErrorAction Stop | Select-Object -First 1).FarmsConfiguration.Farms | Select-Object -First 1
        $result['ConfigPort'] = [string]$farm.Port
        $result['Transport'] = [string]$farm.TransportType
        $result['STFPort'] = [string]$controller.XmlServicesPort
        $result['STFTLSPort'] = [string]$controller.XmlServicesSslPort
        $listening = if ($result['Transport'].Trim().ToUpper() -eq 'HTTPS') { $result['STFTLSPort'] } else { $result['STFPort'] }
        $result['Result'] = if ($listening -eq $result['ConfigPort']) { 'Success' } else { 'Failed' }
    }
}
catch
{
    $result['Result'] = 'Exception'
    $result['Message'] = $_.Exception.Message
}
$result
