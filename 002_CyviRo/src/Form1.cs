/*
 * Downloads the update executable named by the first command-line argument, saves it next to this
 * program, launches it and then exits, with progress shown in the form. Form1_Load starts
 * RunUpdate on a worker thread, and that thread reaches the controls only through Invoke, because
 * the controls belong to the UI thread. The file name taken from the URL is kept in sExeFile and
 * shared by RunUpdate, Error and the link handler. Any failure, or a second argument of "error",
 * switches the form to a message with a link for manual download.
 */
using System;
using System.Linq;
using System.Net;
using System.IO;
using System.Net.Sockets;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

namespace CyviRo
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Prefix for the manual download page; the link handler appends sExeFile to it.
        /// </summary>
        private string sManualDownloadAddr = "https://www.updates.example/Download.ashx?prompt=true&path=downloads%2f";
        /// <summary>
        /// Stays empty until RunUpdate parses the URL, and Error checks it to choose its view.
        /// </summary>
        private string sExeFile = string.Empty;

        public Form1()
        {
            InitializeComponent();
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;

            // The download runs off the UI thread so the form keeps repainting while bytes arrive.
            Thread threadUpdate = new Thread(RunUpdate);
            threadUpdate.Start();           
        }

        private void RunUpdate()
        {
            try
            {
                //get arguments
                string sUrl = Program.args[0];
                var bError = false;
                if (Program.args.Count() > 1)
                {
                    // Comparison ignores case, so "ERROR" also forces the error view, after the
                    // file name is parsed so the link has a target.
                    bError = Program.args[1].ToLower() == "error";
                }

                //get the executable filename
                int iStartFileName = sUrl.LastIndexOf("/");
                sExeFile = sUrl.Substring(iStartFileName, sUrl.Length - iStartFileName).TrimStart('/');

                //error trap
                if (bError) { throw new Exception(); }

                //variables
                string saveAs = AppDomain.CurrentDomain.BaseDirectory + sExeFile;

                //download the file
                byte[] fileData = DownloadFile(sUrl);

                //delete any existing file
                WriteFile(saveAs, fileData);

                //run the file
                RunFile(saveAs, "/auto \"" + AppDomain.CurrentDomain.BaseDirectory + "\"");

                //close the form
                Application.Exit();
            }
            catch
            {
                // Also reached when no arguments were given, since reading args[0] then throws.
                Error();
            }

        }

        private byte[] DownloadFile(string sUrl)
        {
            byte[] data = null;

            WebRequest request = WebRequest.Create(sUrl);
            using (WebResponse response = request.GetResponse())
            {
                int iOffset = 0;

                // The buffer is sized from the response's declared length, and the loop below
                // fills it completely.
                data = new byte[response.ContentLength];

                // Download the file
                using (Stream stream = response.GetResponseStream())
                {
                    InitProgress((int)response.ContentLength);

                    while (iOffset < response.ContentLength)
                    {
                        // Read may return fewer bytes than asked, so each call asks only for the
                        // remaining space.
                        int iRead = stream.Read(data, iOffset, (int)response.ContentLength - iOffset);
                        // A zero read before the buffer is full means the stream ended early,
                        // which is sent to RunUpdate's catch.
                        if (iRead == 0) { throw new EndOfStreamException(); }
                        iOffset += iRead;
                        UpdateProgress(iOffset);
                    }
                }
            }

            return data;
        }

        private void WriteFile(string sPath, byte[] buffer)
        {
            // Failure to delete is ignored because File.Create replaces an existing file anyway.
            try { File.Delete(sPath); }
            catch { }

            using (FileStream fileStream = File.Create(sPath))
            {
                fileStream.Write(buffer, 0, buffer.Length);
                fileStream.Flush();
                fileStream.Close();
            }
        }

        private void RunFile(string sPath, string sArguments)
        {
            ProcessStartInfo p = new ProcessStartInfo
            {
                UseShellExecute = true,
                FileName = sPath,
                Arguments = sArguments
            };

            // Shell execution starts the file by its association; the arguments are "/auto" and
            // this program's folder in quotes.
            Process.Start(p);
        }

        private void InitProgress(int iLength)
        {
            this.Invoke((MethodInvoker)delegate
            {
                this.prgDownload.Maximum = iLength;
            });
        }

        private void UpdateProgress(int iProgress)
        {
            this.Invoke((MethodInvoker)delegate
            {
                this.prgDownload.Value = iProgress;
                try
                {
                    // Multiplying first keeps integer precision, e.g. 512 of 2048 bytes gives 25,
                    // and 1023 of 2048 truncates to 49.
                    int iPercent = (100 * this.prgDownload.Value) / this.prgDownload.Maximum;
                    lblLabel.Text = string.Format("Downloading update.. {0}%", iPercent);
                }
                catch { }
            });
        }

        private void Error()
        {
            this.Invoke((MethodInvoker)delegate
            {
                // An empty name means the failure came before parsing, so there is nothing to put
                // in the link.
                if (!string.IsNullOrWhiteSpace(sExeFile))
                {
                    //visibilities
                    prgDownload.Visible = false;
                    lblLabel.Visible = false;
                    lblErrorGuidance.Visible = true;
                    lnkManualUpdate.Visible = true;
                }
                else
                {
                    MessageBox.Show("Unable to determine the executable file name");
                }
            });
        }

        private void lnkManualUpdate_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            //create the path and go to it
            var sPath = sManualDownloadAddr + sExeFile;
            // The combined address is passed as the file name to open.
            ProcessStartInfo psi = new ProcessStartInfo(sPath);
            Process.Start(psi);

            //if the user noted they wanted to get it then close the form
            Application.Exit();
        }

    }
}
