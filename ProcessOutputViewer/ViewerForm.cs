using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using CmdLineCommon;

namespace ProcessOutputViewer
{
    /// <summary>
    /// Runs the program of /process with /arguments, or with /argumentsEncoded (Params.EncodeParam),
    /// in a window titled /title: the program's output lines in a list, its progress lines
    /// ("!#:" and a ProgressInfo, ProgressUtils.DisplayProgress) in the progress bar and the
    /// operation above it. The window closes when the program ends.
    /// </summary>
    public class ViewerForm : Form
    {
        private Label lblOperation = new Label();
        private ProgressBar progressBar = new ProgressBar();
        private ListBox lbOutput = new ListBox();
        private Process process = new Process();

        public ViewerForm(string[] args)
        {
            Params cmdOptions = new Params(args);
            Text = cmdOptions.FetchParamValue("title");
            ClientSize = new Size(600, 350);
            lblOperation.Dock = DockStyle.Top;
            progressBar.Dock = DockStyle.Top;
            lbOutput.Dock = DockStyle.Fill;
            Controls.AddRange(new Control[] { lbOutput, progressBar, lblOperation });

            process.StartInfo.FileName = FindProgram(cmdOptions.FetchParamValue("process"));
            process.StartInfo.Arguments = cmdOptions.HasParameter("argumentsEncoded")
                ? cmdOptions.DecodeParam(cmdOptions.FetchParamValue("argumentsEncoded"))
                : cmdOptions.FetchParamValue("arguments");
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.RedirectStandardError = true;
            process.OutputDataReceived += OnOutput;
            process.ErrorDataReceived += OnOutput;
            Load += delegate { StartProcess(); };
        }

        /// <summary>
        /// The program as Windows finds it: trailing blanks dropped, '\' between folders, a bare
        /// name beside the viewer, else on the path, and the name in any case.
        /// </summary>
        private static string FindProgram(string fileName)
        {
            string name = fileName.Trim().Replace('\\', Path.DirectorySeparatorChar);
            string path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), name);
            string folder = Path.GetDirectoryName(path);
            if (File.Exists(path))
                return path;
            return (Directory.Exists(folder) ? Directory.GetFiles(folder).FirstOrDefault(f => string.Equals(f, path, StringComparison.OrdinalIgnoreCase)) : null) ?? name;
        }

        private void StartProcess()
        {
            LANDETROLog.LogInfo("Run {0} {1}", process.StartInfo.FileName, process.StartInfo.Arguments);
            try
            {
                process.Start();
            }
            catch (Exception ex)
            {
                LANDETROLog.LogException(ex);
                lbOutput.Items.Add(process.StartInfo.FileName + ": " + ex.Message);
                return;
            }
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            // WaitForExit returns after the last line, so Close comes after every line shown.
            Thread waiter = new Thread(delegate() { process.WaitForExit(); BeginInvoke(new MethodInvoker(Close)); });
            waiter.IsBackground = true;
            waiter.Start();
        }

        private void OnOutput(object sender, DataReceivedEventArgs e)
        {
            if (e.Data != null)
                BeginInvoke(new MethodInvoker(delegate { ShowLine(e.Data); }));
        }

        private void ShowLine(string line)
        {
            if (line.StartsWith("!#:"))
            {
                ProgressInfo info = (ProgressInfo)new XmlSerializer(typeof(ProgressInfo)).Deserialize(new StringReader(line.Substring(3)));
                progressBar.Value = Math.Max(0, Math.Min(100, info.ProgressValue));
                lblOperation.Text = (info.Operation + " " + info.SecondaryOperation).Trim();
                return;
            }
            lbOutput.Items.Add(line);
            lbOutput.TopIndex = lbOutput.Items.Count - 1;
        }
    }
}
