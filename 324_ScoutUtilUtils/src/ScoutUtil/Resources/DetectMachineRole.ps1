# Prints the roles of this machine as "<roles>|<controllers>|": the roles are the markers DDC, VDA,
# SF, PVS and Connector, and the middle part lists the controllers a VDA is registered with.
# With $DetectConnector set, a controller without the telemetry service counts as a connector.
$DetectConnector = $false
$roles = @()
$ddcs = ""
if (Get-PSSnapin -Registered -Name "Obrotro.Broker.Admin.V2" -ErrorAction SilentlyContinue) {
    if ($DetectConnector -and -not (Test-Path "HKLM:\Software\Obrotro\Install\TelemetryService")) { $roles += "Connector" } else { $roles += "DDC" }
}
if (Get-Service -Name "BrokerAgent" -ErrorAction SilentlyContinue) {
    $roles += "VDA"
    $ddcs = (Get-ItemProperty -Path "HKLM:\Software\Obrotro\VirtualDesktopAgent" -Name ListOfDDCs -ErrorAction SilentlyContinue).ListOfDDCs
}
if (Test-Path "HKLM:\Software\Obrotro\DeliveryServices") { $roles += "SF" }
if (Get-Service -Name "StreamService" -ErrorAction SilentlyContinue) { $roles += "PVS" }
"{0}|{1}|" -f ($roles -join ","), $ddcs
