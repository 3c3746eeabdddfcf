<?xml version="1.0" encoding="utf-8"?>
<!-- The query prompts of a label format: turns the query prompts' validation XML into one labelled
     text field per query prompt, named by the query prompt and holding its value, else its default reply. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" omit-xml-declaration="yes" indent="no" />

  <xsl:template match="/">
    <table class="queryPrompts">
      <xsl:for-each select="//QueryPrompt">
        <tr>
          <td><xsl:choose><xsl:when test="@Prompt"><xsl:value-of select="@Prompt" /></xsl:when><xsl:otherwise><xsl:value-of select="@Name" /></xsl:otherwise></xsl:choose>:</td>
          <td><input type="text" class="InputBox" name="{@Name}" id="{@Name}">
            <xsl:attribute name="value"><xsl:choose><xsl:when test="string(@Value) != ''"><xsl:value-of select="@Value" /></xsl:when><xsl:otherwise><xsl:value-of select="@DefaultReply" /></xsl:otherwise></xsl:choose></xsl:attribute>
          </input></td>
        </tr>
      </xsl:for-each>
    </table>
  </xsl:template>
</xsl:stylesheet>
