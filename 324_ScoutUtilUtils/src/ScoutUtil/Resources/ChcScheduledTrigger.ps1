# Runs after each scheduled health check, with the path of that run's JSON report. Edit it to act
# on the results; by default it only writes the run's status.
param([string]$JsonReportPath)

$report = Get-Content -Raw -Path $JsonReportPath | ConvertFrom-Json
Write-Output ("Scheduled health check of {0}: {1}" -f $report.CreatedTime, $report.StatusText)
