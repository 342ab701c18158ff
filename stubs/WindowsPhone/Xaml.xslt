<?xml version="1.0"?>
<!-- Stand-in for the Windows Phone SDK's markup compiler: writes the partial class of a XAML file -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns:x="http://schemas.microsoft.com/winfx/2006/xaml">
  <xsl:output method="text" />
  <xsl:param name="uri" />
  <xsl:template match="/*">using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Microsoft.Phone.Controls;

namespace <xsl:value-of select="substring-before(@x:Class, '.')" />
{
    public partial class <xsl:value-of select="substring-after(@x:Class, '.')" />
    {
<xsl:for-each select="//*[@x:Name]">        internal <xsl:value-of select="concat(local-name(), ' ', @x:Name)" />;
</xsl:for-each>
        public void InitializeComponent()
        {
            Application.LoadComponent(this, new System.Uri("<xsl:value-of select="$uri" />", System.UriKind.Relative));
<xsl:for-each select="//*[@x:Name]">
                <xsl:value-of select="concat('            ', @x:Name, ' = (', local-name(), ')FindName(&quot;', @x:Name, '&quot;);&#10;')" />
            </xsl:for-each>        }
    }
}
</xsl:template>
</xsl:stylesheet>
