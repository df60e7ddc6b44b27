/*
 * A feedback dialog that shows an error and system text, collects the reporter's contact details
 * and a description, and sends them to a web service on a separate thread. The name, phone and
 * email are prefilled from a "temp" file beside the executable, with the fields separated by ★,
 * and are written back there on submit. Callers set ErrorInfo, SysNameAndVersion, ProjectFilePath
 * and LogFile before showing the form. Load copies the first two into read-only boxes, and the
 * send thread reads them after the form has closed.
 */
using System;
using System.Threading;
using System.IO;
using AlvorioCtlDSkin;

namespace ZaldaLio.Common
{
    public partial class ErrorSender : EpBaseForm
    {
        private string _errorInfo;
        public string ErrorInfo
        {
            get { return _errorInfo; }
            set { _errorInfo = value; }
        }

        private string _projectFilePath;
        public string ProjectFilePath
        {
            get { return _projectFilePath; }
            set { _projectFilePath = value; }
        }

        private string _sysNameAndVersion;
        public string SysNameAndVersion
        {
            get { return _sysNameAndVersion; }
            set { _sysNameAndVersion = value; }
        }

        private string _logFile;
        public string LogFile
        {
            get { return _logFile; }
            set { _logFile = value; }
        }

        /// <summary>
        /// Read once, when the type is initialised, from the configuration key; every instance
        /// posts to this URL.
        /// </summary>
        private static string webUrl = AppSetting.ConfigGetValue("ZTBTools_ErrorInfo_Url");

        public ErrorSender()
        {
            InitializeComponent();
        }

        private void ErrorSender_Load(object sender, EventArgs e)
        {
            // ErrorSend runs on another thread and reads the text boxes and the check box. Turning
            // this check off stops WinForms from throwing on those cross-thread reads.
            System.Windows.Forms.Control.CheckForIllegalCrossThreadCalls = false;
            string str = "";
            string tempFilePath = System.Windows.Forms.Application.StartupPath + @"\temp";
            if (File.Exists(tempFilePath))
            {
                str = File.ReadAllText(tempFilePath);
            }
            // Splitting an empty string yields one empty element, so strArr[0] always exists. For
            // example, "Li★123" fills the name and phone and leaves the email untouched.
            string[] strArr = str.Split('★');
            txtName.Text = strArr[0];
            if (strArr.Length > 1)
            {
                txtTel.Text = strArr[1];
            }
            if (strArr.Length > 2)
            {
                txtEmail.Text = strArr[2];
            }
            txtError.Text = ErrorInfo;
            txtSysInfo.Text = SysNameAndVersion;
        }

        private void SubmitBtn_Click(object sender, EventArgs e)
        {
            // Name and phone are required, matching the red asterisks; email and description may
            // be empty.
            if (string.IsNullOrEmpty(txtName.Text))
            {
                MsgBox.ShowInformation("请输入姓名！");
                return;
            }
            if (string.IsNullOrEmpty(txtTel.Text))
            {
                MsgBox.ShowInformation("请输入电话！");
                return;
            }
            string str = txtName.Text + "★" + txtTel.Text + "★" + txtEmail.Text;
            string tempFilePath = System.Windows.Forms.Application.StartupPath + @"\temp";
            if (File.Exists(tempFilePath))
            {
                File.Delete(tempFilePath);
            }
            File.WriteAllText(tempFilePath, str);
            Thread backThread = new Thread(new ThreadStart(ErrorSend));
            backThread.Name = "errorsend";
            // A foreground thread keeps the process alive until the upload ends, even after this
            // form and the application's windows close.
            backThread.IsBackground = false;
            backThread.Start();
            System.Windows.Forms.Application.DoEvents();
            this.Close();
        }

        private void ErrorSend()
        {
            try
            {
                ZTBTools_ErrorInfo client = new ZTBTools_ErrorInfo();
                client.Url = webUrl;                
                string isSendProjectFile = chkSendProjectFile.Checked ? "1" : "0";               
                // The returned id keys the project-file and log uploads that follow.
                string errorGuid = client.InsertErrorBasicInfo(txtName.Text, txtEmail.Text, txtTel.Text, ErrorInfo,
                    txtDes.Text, isSendProjectFile, DateTime.Now, SysNameAndVersion);
                if (isSendProjectFile == "1" && File.Exists(ProjectFilePath))
                {
                    FileStream projectFileStream = new System.IO.FileStream(ProjectFilePath, FileMode.Open, FileAccess.Read);
                    // The file name is the text after the last backslash, so C:\a\b.prj becomes
                    // b.prj. InsertPrjFile2Storage is called only after every chunk has been sent.
                    insertErrorPrjFileByServer(errorGuid,ProjectFilePath.Substring(ProjectFilePath.LastIndexOf('\\') + 1),projectFileStream,client);
                    client.InsertPrjFile2Storage(errorGuid, ProjectFilePath.Substring(ProjectFilePath.LastIndexOf('\\') + 1));
                }
                if (File.Exists(LogFile))
                {
                    // The sibling path replaces everything from the last "Debug" with
                    // DebugNew.txt, so C:\logs\Debug.txt becomes C:\logs\DebugNew.txt. If the path
                    // has no "Debug", Substring throws, and the catch below skips the log.
                    string newFileString = LogFile.Substring(0, LogFile.LastIndexOf("Debug")) + "DebugNew.txt";
                    File.Copy(LogFile, newFileString, true);
                    var bytes = System.IO.File.ReadAllBytes(newFileString);
                    File.Delete(newFileString);
                    // Re-encodes the log from the system ANSI code page to UTF-8 before upload.
                    string destData = System.Text.Encoding.Default.GetString(bytes);
                    bytes = System.Text.Encoding.UTF8.GetBytes(destData);
                    client.SaveLogFile(errorGuid, bytes);
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Sends the stream in 128 KiB chunks, each tagged with its byte offset, and closes the
        /// stream when done.
        /// </summary>
        private void insertErrorPrjFileByServer(string guid, string fileName, Stream fileStream, ZTBTools_ErrorInfo client)
        {
           
            Byte[] fileData = null;
            try
            {
                long fileLength = fileStream.Length;
                int step = 131072; //1024 * 128 
              
              
                byte[] byteArray = new byte[step];
                    // Files smaller than one chunk get a buffer of exactly their length. A
                    // zero-length file reads 0 bytes, so nothing is uploaded.
                    if (fileLength < step)
                    {
                        step = (int)fileLength;
                        byteArray = new byte[fileLength];
                    }
               
                int currentLength = 0;
                while ((step=fileStream.Read(byteArray, 0, step)) != 0)
                {                   
                    // A short read marks the last chunk: only the bytes actually read are copied
                    // out, and the loop stops after sending them. A 300000-byte file goes as
                    // 131072 at 0, 131072 at 131072, and 37856 at 262144.
                    if (step != 131072)
                    {
                        fileData = new byte[step];
                        Array.Copy(byteArray, 0, fileData, 0, step);
                        client.UploadStepPrjFileBytes(guid, fileName, fileData,currentLength);
                        System.Windows.Forms.Application.DoEvents();
                    }
                    else
                    {
                        client.UploadStepPrjFileBytes(guid, fileName, byteArray,currentLength);
                    }
                    currentLength += step;

                    if (step == 131072)
                    {
                        continue;
                    }
                    else break;

                    
                   
                }
            }
            catch (Exception ex)
            {

            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }

        }
    }
}
