<?xml version="1.0" encoding="utf-8"?>
<!-- Turns the checkReport XML written by Report into a plain HTML page. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" indent="yes" />
  <xsl:template match="/checkReport">
    <html>
      <head><title><xsl:value-of select="checkName" /></title></head>
      <body>
        <h1><xsl:value-of select="checkName" /></h1>
        <table>
          <tr><th>Generated on</th><td><xsl:value-of select="summary/generatedOn" /></td></tr>
          <tr><th>Site</th><td><xsl:value-of select="summary/siteId" /></td></tr>
          <tr><th>Target machine</th><td><xsl:value-of select="summary/targetMachine" /></td></tr>
          <tr><th>Alerts raised</th><td><xsl:value-of select="summary/numberOfAlertsRaised" /></td></tr>
        </table>
        <table>
          <tr><th>Condition</th><th>Status</th></tr>
          <xsl:for-each select="details/alertData">
            <tr>
              <td><xsl:value-of select="alert" /></td>
              <td>
                <xsl:choose>
                  <xsl:when test="isActive = 'true'">Failed</xsl:when>
                  <xsl:otherwise>Passed</xsl:otherwise>
                </xsl:choose>
              </td>
            </tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
