<?xml version="1.0" encoding="utf-8"?>
<!-- The data-entry form of a label format: turns the engine's prompt layout (PROMPTSCREEN) into
     HTML. Edit boxes, lists, check boxes and radio buttons become form fields named by the prompt
     (the panel has renamed them promptControlN); dropdowns, date, time, calendar and number
     controls become <WPSXmlObject> blocks that the panel turns into editor controls. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" omit-xml-declaration="yes" indent="no" />

  <xsl:template match="/PROMPTSCREEN">
    <div class="promptScreen" style="position:relative;width:{BACKGROUND/DIMENSION/WIDTH}px;height:{BACKGROUND/DIMENSION/HEIGHT}px;">
      <xsl:apply-templates select="OBJECTS/*" />
    </div>
  </xsl:template>

  <xsl:template name="place">
    <xsl:attribute name="style">position:absolute;top:<xsl:value-of select="TOP" />px;left:<xsl:value-of select="LEFT" />px;<xsl:if test="WIDTH">width:<xsl:value-of select="WIDTH" />px;</xsl:if></xsl:attribute>
  </xsl:template>

  <xsl:template name="common">
    <Name><xsl:value-of select="NAME" /></Name>
    <CultureId>1033</CultureId>
    <Width><xsl:value-of select="WIDTH" /></Width>
    <Height><xsl:value-of select="HEIGHT" /></Height>
    <Value><xsl:value-of select="VALUE" /></Value>
  </xsl:template>

  <xsl:template match="TEXT">
    <span><xsl:call-template name="place" /><xsl:value-of select="VALUE" /></span>
  </xsl:template>

  <xsl:template match="EDITBOX">
    <input type="text" class="InputBox" name="{NAME}" id="{NAME}" value="{VALUE}"><xsl:call-template name="place" /></input>
  </xsl:template>

  <xsl:template match="CHECKBOX">
    <span><xsl:call-template name="place" />
      <input type="checkbox" name="{NAME}" id="{NAME}"><xsl:if test="VALUE = CHECKED_VALUE"><xsl:attribute name="checked">checked</xsl:attribute></xsl:if></input>
      <xsl:value-of select="CAPTION" />
    </span>
  </xsl:template>

  <xsl:template match="LISTBOX">
    <select name="{NAME}" id="{NAME}" size="4"><xsl:call-template name="place" />
      <xsl:for-each select="LIST_ITEMS">
        <option><xsl:if test="LIST_ITEM = ../VALUE or LIST_ITEM_VALUE = ../VALUE"><xsl:attribute name="selected">selected</xsl:attribute></xsl:if><xsl:value-of select="LIST_ITEM" /></option>
      </xsl:for-each>
    </select>
  </xsl:template>

  <xsl:template match="RADIOBUTTONGROUP">
    <span><xsl:call-template name="place" />
      <xsl:for-each select="LIST_ITEMS/LIST_ITEM">
        <label><input type="radio" name="{../../NAME}" value="{.}"><xsl:if test=". = ../../VALUE"><xsl:attribute name="checked">checked</xsl:attribute></xsl:if></input><xsl:value-of select="." /></label>
      </xsl:for-each>
    </span>
  </xsl:template>

  <xsl:template match="NUMBER_CONTROL">
    <div><xsl:call-template name="place" /><WPSXmlObject>
      <ObjectType>numbercontrol</ObjectType><FormatDataType>number</FormatDataType>
      <xsl:call-template name="common" />
      <NumericValue><xsl:value-of select="VALUE" /></NumericValue>
      <xsl:if test="MINIMUM"><MinimumValue><xsl:value-of select="MINIMUM" /></MinimumValue></xsl:if>
      <xsl:if test="MAXIMUM"><MaximumValue><xsl:value-of select="MAXIMUM" /></MaximumValue></xsl:if>
      <xsl:if test="INCREMENT"><Increment><xsl:value-of select="INCREMENT" /></Increment></xsl:if>
      <ButtonType>vertical</ButtonType>
    </WPSXmlObject></div>
  </xsl:template>

  <xsl:template match="DROPDOWN">
    <div><xsl:call-template name="place" /><WPSXmlObject>
      <ObjectType>dropdown</ObjectType><FormatDataType>text</FormatDataType>
      <xsl:call-template name="common" />
      <Top>0</Top><Left>0</Left>
      <UseTextInput><xsl:value-of select="boolean(USE_TEXT_INPUT = 'TRUE')" /></UseTextInput>
      <ListItems>
        <xsl:for-each select="LIST_ITEMS">
          <Item><xsl:if test="LIST_ITEM_VALUE"><xsl:attribute name="value"><xsl:value-of select="LIST_ITEM_VALUE" /></xsl:attribute></xsl:if><xsl:if test="LIST_ITEM = ../VALUE or LIST_ITEM_VALUE = ../VALUE"><xsl:attribute name="selected">true</xsl:attribute></xsl:if><xsl:value-of select="LIST_ITEM" /></Item>
        </xsl:for-each>
      </ListItems>
    </WPSXmlObject></div>
  </xsl:template>

  <xsl:template match="DATEPICKER | CALENDAR">
    <div><xsl:call-template name="place" /><WPSXmlObject>
      <ObjectType><xsl:choose><xsl:when test="name() = 'CALENDAR'">calendar</xsl:when><xsl:otherwise>datepicker</xsl:otherwise></xsl:choose></ObjectType>
      <FormatDataType>date</FormatDataType>
      <xsl:call-template name="common" />
      <Top>0</Top><Left>0</Left>
      <ObjectDateFormat><xsl:value-of select="DATE_FORMAT" /></ObjectDateFormat>
      <DataSourceDateFormat><xsl:value-of select="DATE_FORMAT" /></DataSourceDateFormat>
    </WPSXmlObject></div>
  </xsl:template>

  <xsl:template match="TIMEPICKER">
    <div><xsl:call-template name="place" /><WPSXmlObject>
      <ObjectType>timepicker</ObjectType><FormatDataType>time</FormatDataType>
      <xsl:call-template name="common" />
      <ObjectTimeFormat><xsl:value-of select="TIME_FORMAT" /></ObjectTimeFormat>
      <DataSourceTimeFormat><xsl:value-of select="TIME_FORMAT" /></DataSourceTimeFormat>
    </WPSXmlObject></div>
  </xsl:template>
</xsl:stylesheet>
