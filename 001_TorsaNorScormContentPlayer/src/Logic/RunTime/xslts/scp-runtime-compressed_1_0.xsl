<?xml version="1.0" encoding="UTF-8"?>
<!-- Expands the compressed runtime form (root RTD) to the RunTimeData document RecordResults
     persists: the root is renamed, its attributes and content are copied as they are. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" omit-xml-declaration="yes"/>
  <xsl:template match="/RTD">
    <RunTimeData>
      <xsl:apply-templates select="@*|node()"/>
    </RunTimeData>
  </xsl:template>
  <xsl:template match="@*|node()">
    <xsl:copy>
      <xsl:apply-templates select="@*|node()"/>
    </xsl:copy>
  </xsl:template>
</xsl:stylesheet>
