<?xml version="1.0" encoding="utf-8"?>
<!-- Web part stylesheet (PlansInProgress): turns the list that WebServices/SharePointV2.asmx answers into HTML.
     Each item (Course, Event, Plan, Resource, Activity, Deadline) shows its title as a link, then its date and description. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" indent="yes" omit-xml-declaration="yes" />
  <xsl:template match="/*">
    <div class="webpart PlansInProgress">
      <xsl:choose>
        <xsl:when test="*[Title or Description]">
          <ul>
            <xsl:apply-templates select="*[Title or Description]" />
          </ul>
        </xsl:when>
        <xsl:otherwise>
          <p class="empty">There is nothing to show.</p>
        </xsl:otherwise>
      </xsl:choose>
    </div>
  </xsl:template>
  <xsl:template match="*">
    <li>
      <xsl:choose>
        <xsl:when test="Url and Title">
          <a href="{Url}" target="_blank"><xsl:value-of select="Title" /></a>
        </xsl:when>
        <xsl:when test="Url">
          <a href="{Url}" target="_blank"><xsl:value-of select="Description" /></a>
        </xsl:when>
        <xsl:otherwise>
          <xsl:if test="Picture"><img src="{Picture}" alt="" width="32" height="32" /></xsl:if>
          <b><xsl:value-of select="User" /></b><xsl:text> </xsl:text><xsl:value-of select="ActivityType" /><xsl:text>: </xsl:text><xsl:value-of select="Description" />
        </xsl:otherwise>
      </xsl:choose>
      <xsl:if test="StartTime"><div class="date"><xsl:value-of select="translate(StartTime, 'T', ' ')" /></div></xsl:if>
      <xsl:if test="DeadlineDate"><div class="date"><xsl:value-of select="substring(DeadlineDate, 1, 10)" /></div></xsl:if>
      <xsl:if test="Date"><div class="date"><xsl:value-of select="translate(Date, 'T', ' ')" /></div></xsl:if>
      <xsl:if test="Title and Description != ''"><div class="description"><xsl:value-of select="Description" /></div></xsl:if>
      <xsl:for-each select="Resource">
        <div class="resource"><a href="{Url}" target="_blank"><xsl:value-of select="Title" /></a></div>
      </xsl:for-each>
    </li>
  </xsl:template>
</xsl:stylesheet>
