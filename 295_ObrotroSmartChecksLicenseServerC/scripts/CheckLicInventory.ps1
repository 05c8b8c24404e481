# Licences of the site's product, edition and model on the licence server whose subscription date
# has passed, as ExpiredLicense. A certificate that fails verification ends in its Message.
param([string]$adminAddress, [string]$productCode, [string]$productEdition, [string]$licenseMode)
$r = New-Object 'System.Collections.Generic.Dictionary[string,object]'
$r['Message'] = ''
try {
    # ::new() and not New-Object, whose wrapped result would land in the map as a PSObject.
    $expired = [System.Collections.Generic.List[System.Collections.Generic.Dictionary[string,string]]]::new()
    Get-LicInventory -AdminAddress $adminAddress -ErrorAction Stop |
        Where-Object { $_.LicenseProductName -eq $productCode -and $_.LicenseEdition -eq $productEdition -and
            $_.LicenseModel -eq $licenseMode -and [datetime]$_.LicenseSubscriptionAdvantageDate -lt (Get-Date) } |
        ForEach-Object {
            $licence = New-Object 'System.Collections.Generic.Dictionary[string,string]'
            foreach ($name in 'LicenseProductName', 'LicenseEdition', 'LicensesInUse', 'LicensesAvailable', 'LicenseSubscriptionAdvantageDate', 'LocalizedLicenseModel') {
                $licence[$name] = [string]$_.$name
            }
            $expired.Add($licence)
        }
    $r['ExpiredLicense'] = $expired
    $r['Result'] = 'Success'
} catch {
    $r['Result'] = 'Failed'; $r['Message'] = $_.Exception.Message
}
$r
