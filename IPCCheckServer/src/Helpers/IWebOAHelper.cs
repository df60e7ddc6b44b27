/*
 * Asks an ActiveX document control to verify a key PIN, using the key type and CSP name taken from
 * DetectionContext.
 */
using System;

using System.ServiceProcess;
using System.Security.Principal;
using System.Management;

using System.Net.NetworkInformation;

using MessageObject;


using System.Windows.Forms;
using System.ComponentModel;

using System.Security.Cryptography.X509Certificates;

using Microsoft.Win32;
namespace IPCCheckServer.Helpers
{
    public class IWebOAHelper
    {
        /// <summary>
        /// 检测PIN码是否正确
        /// </summary>
        /// <param name="pin"></param>
        /// <returns></returns>
        public static bool CheckUserPin(string pin)
        {
            // The control is added to a new form between BeginInit and EndInit, so it has a
            // container before its method is called.
            AxIWEBOALib.AxDocEdit axDocEdit = new AxIWEBOALib.AxDocEdit();
            Form form = new Form();
            ((System.ComponentModel.ISupportInitialize)(axDocEdit)).BeginInit();
            form.Controls.Add(axDocEdit);
            ((System.ComponentModel.ISupportInitialize)(axDocEdit)).EndInit();

            string keytype = DetectionContext.Instance.KeyType;
            string cspname = DetectionContext.Instance.CSPName;

            // KeyType must be numeric text, because Convert.ToInt32 throws on anything else. Only
            // a return value of 1 counts as a correct PIN.
            int rs = axDocEdit.CheckUserPin(Convert.ToInt32(keytype), pin, cspname);
            if (rs == 1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

    }
}
