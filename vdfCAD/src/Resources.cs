namespace vdfCAD.Properties
{
    /// <summary>The texts the program writes out: the test web page of an exported .vds drawing.</summary>
    internal static class Resources
    {
        /// <summary>A page that shows "vddocument.vds" (replaced by the exported name) with vdWebControl.js beside it.</summary>
        internal static string Webpage
        {
            get
            {
                return "<!DOCTYPE html>\r\n<html>\r\n<head>\r\n<meta charset=\"utf-8\" />\r\n<title>vdWebControl test page</title>\r\n"
                    + "<script type=\"text/javascript\" src=\"vdWebControl.js\"></script>\r\n"
                    + "<script type=\"text/javascript\">\r\nfunction vdload() {\r\n"
                    + "  var vdcanvas = vdmanager.AttachCanvas(\"canvas\", 800, 600);\r\n"
                    + "  vdcanvas.SelectDocument(\"vddocument.vds\");\r\n}\r\n</script>\r\n</head>\r\n"
                    + "<body onload=\"vdload()\">\r\n<canvas id=\"canvas\" width=\"800\" height=\"600\"></canvas>\r\n</body>\r\n</html>\r\n";
            }
        }
    }
}
