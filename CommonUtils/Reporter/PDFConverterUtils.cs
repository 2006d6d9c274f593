using System;
using System.Diagnostics;
using System.IO;

namespace CommonUtils.Reporter
{
    /// <summary>
    /// HTML to PDF through the wkhtmltopdf program (Debian package wkhtmltopdf), which renders
    /// the page with its images, local ones included.
    /// </summary>
    public static class PDFConverterUtils
    {
        public static void SimpleConvert(string htmlFile, string pdfFile)
        {
            if (!File.Exists(htmlFile))
                throw new FileNotFoundException("Could not find file " + htmlFile, htmlFile);
            ProcessStartInfo psi = new ProcessStartInfo("wkhtmltopdf",
                "-q --enable-local-file-access \"" + Path.GetFullPath(htmlFile) + "\" \"" + Path.GetFullPath(pdfFile) + "\"");
            psi.UseShellExecute = false;
            psi.RedirectStandardError = true;
            using (Process converter = Process.Start(psi))
            {
                string errors = converter.StandardError.ReadToEnd();
                converter.WaitForExit();
                if (converter.ExitCode != 0)
                    throw new Exception("wkhtmltopdf failed (" + converter.ExitCode + ") to convert " + htmlFile + ": " + errors);
            }
        }
    }
}
