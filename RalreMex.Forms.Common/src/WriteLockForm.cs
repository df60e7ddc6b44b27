/*
 * Shows the attached lock's unit name and service validity periods, lets the user pick a .d2d
 * upgrade file, and writes that file to the single attached lock through Sense5. On load the key
 * is refreshed and ReadLockInfo fills lblLocklInfo. The chosen path lives only in lblSMFile.Text,
 * and the confirm handler reads it back from there. Confirm checks the Sense5 service, requires
 * exactly one key, and downloads the file's text to it. After a successful write it reloads the
 * key, reports the validity periods and closes; failures are shown in MessageForm dialogs and
 * exceptions are logged.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DSkin.Forms;
using System.Collections.Generic;
using Alvorio.QB.QingBiaoModel;
using System.IO;
using Alvorio.CommonUI.Forms;
using Alvorio.QB.ZLGLSenDog5;
using Alvorio.ZTBIntelligentEvaluation.Common;

namespace RalreMex.Forms.Common
{
  /// <summary>
  /// 软件写锁页面
  /// </summary>
  public partial class WriteLockForm : DSkinForm
  {
    /// <summary>
    /// 构造函数
    /// </summary>
    public WriteLockForm()
    {
      // Besides building the controls, this wires the Load, close-label, select and confirm
      // handlers declared in the designer file.
      InitializeComponent();
    }

    #region Form事件
    /// <summary>
    /// Key info is loaded before ReadLockInfo queries it; the confirm handler repeats this same
    /// pair of steps after a successful write.
    /// </summary>
    private void WriteLockForm_Load(object sender, EventArgs e)
    {
      //加载加密锁信息
      Sense5.GetSense5Key(null);
      //加载锁信息  基础库、标准库、服务计费
      ReadLockInfo();
    }

    /// <summary>
    /// 加载锁信息  基础库、标准库、服务计费
    /// </summary>
    private void ReadLockInfo()
    {
      // Text accumulates here; each Sense5 call returning 0 counts as success and adds a line.
      string uesinfo = "";
      string DWName = "";
      //单位名称
      if (Sense5.GetDWName(ref DWName) == 0)
      {
        uesinfo += "您当前锁的使用单位为：" + DWName + "\n";
      }
      string DateStart = "";
      string DateEnd = "";
      string ErrorStr = "";
      // Six service codes are checked in turn, and the same DateStart, DateEnd and ErrorStr
      // variables are passed by ref to every call. When a call returns nonzero, its ErrorStr is
      // appended instead of a period line. For example, if the unit name is found and only the
      // first service is valid, the text starts with the unit line followed by one period line.
      if (Sense5.IsVipDateOk(Convert.ToUInt32(GlobalQingBiao.gSet.LicenseID.AnBiaoServiceCode), ref DateStart, ref DateEnd, ref ErrorStr) == 0)
      {
        uesinfo += "有效使用期为：" + DateStart + "<br>至：" + DateEnd + "<br>";
      }
      else
        uesinfo += ErrorStr;
      if (Sense5.IsVipDateOk(Convert.ToUInt32(GlobalQingBiao.gSet.LicenseID.AnBiaoSLServiceCode), ref DateStart, ref DateEnd, ref ErrorStr) == 0)
      {
        uesinfo += "有效使用期为：" + DateStart + "<br>至：" + DateEnd + "<br>";
      }
      else
        uesinfo += ErrorStr;
      if (Sense5.IsVipDateOk(Convert.ToUInt32(GlobalQingBiao.gSet.LicenseID.AnBiaoJCServiceCode), ref DateStart, ref DateEnd, ref ErrorStr) == 0)
      {
        uesinfo += "有效使用期为：" + DateStart + "<br>至：" + DateEnd + "<br>";
      }
      else
        uesinfo += ErrorStr;
      if (Sense5.IsVipDateOk(Convert.ToUInt32(GlobalQingBiao.gSet.LicenseID.AnBiaoJLServiceCode), ref DateStart, ref DateEnd, ref ErrorStr) == 0)
      {
        uesinfo += "有效使用期为：" + DateStart + "<br>至：" + DateEnd + "<br>";
      }
      else
        uesinfo += ErrorStr;
      if (Sense5.IsVipDateOk(Convert.ToUInt32(GlobalQingBiao.gSet.LicenseID.QingBiaoServiceCode), ref DateStart, ref DateEnd, ref ErrorStr) == 0)
      {
        uesinfo += "有效使用期为：" + DateStart + "<br>至：" + DateEnd + "<br>";
      }
      else
        uesinfo += ErrorStr;
      if (Sense5.IsVipDateOk(Convert.ToUInt32(GlobalQingBiao.gSet.LicenseID.ChengXiKuServiceCode), ref DateStart, ref DateEnd, ref ErrorStr) == 0)
      {
        uesinfo += "有效使用期为：" + DateStart + "<br>至：" + DateEnd + "<br>";
      }
      else
        uesinfo += ErrorStr;
      // The label is hidden only when nothing was appended: the name lookup failed and every
      // appended error string was empty.
      if (string.IsNullOrEmpty(uesinfo))
      {
        this.lblLocklInfo.Visible = false;
      }
      else
      {
        this.lblLocklInfo.Text = uesinfo;
        this.lblLocklInfo.Visible = true;
      }

    }

    /// <summary>
    /// 退出载入界面
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void lblClose_MouseClick(object sender, MouseEventArgs e)
    {
      if (e.Button == MouseButtons.Left)
      {
        this.Close();
      }
    }
    #endregion


    #region 按钮事件
    /// <summary>
    /// 升级锁文件选择
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnUp_MouseClick(object sender, MouseEventArgs e)
    {
      if (e.Button == MouseButtons.Left)
      {
        // The dialog is disposed in finally whether the user picks a file or cancels.
        OpenFileDialog open = new OpenFileDialog();
        try
        {
          open.Title = "选择文件";//实例化对象，并赋予标题
          open.Filter = "D2d文件(*.d2d)|*.d2d"; //选择限制文件类型
          if (open.ShowDialog() == DialogResult.OK)
          {
            // The label has AutoEllipsis set, so a long path may be cut off; the tooltip holds the
            // full path. A cancelled dialog leaves the earlier text unchanged.
            lblSMFile.Text = open.FileName;

            this.fileTooltip.SetToolTip(lblSMFile, open.FileName);
          }
        }
        finally
        {
          if (open != null) { open.Dispose(); }
        }
      }
    }

    /// <summary>
    /// 升级
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnSure_MouseClick(object sender, MouseEventArgs e)
    {
      if (e.Button == MouseButtons.Left)
      {
        // This compares against the designer's placeholder text, so changing that text in the
        // designer requires changing this string too. If no file has been chosen, the handler
        // stops here.
        if (lblSMFile.Text == "请选择您需要升级的升级锁文件...")
        {
          MessageForm msgd2c = new MessageForm("请选择正确升级文件!", 2);
          msgd2c.ShowDialog(this);
          return;
        }

        try
        {
          // Any nonzero status, compared here as a string against "0", stops the upgrade.
          uint resS5Service = Sense5.IsS5ServiceOK();
          if (resS5Service.ToString() != "0")
          {
            MessageForm msgs5 = new MessageForm("Sense5服务未启用，请检查配置！", 2);
            msgs5.ShowDialog(this);
            return;
          }
          Dictionary<string, string> mns = Sense5.EnumKey();
          // Taken together with the zero-count check below, the write proceeds only when exactly
          // one key is enumerated; that entry's value identifies the target.
          if (mns.Count > 1)
          {
            MessageForm msgs5 = new MessageForm("您使用的是多把锁，请拔掉其他锁的U盾，仅插入要升级的锁！", 2);
            msgs5.ShowDialog(this);
            return;
          }
          if (mns.Count == 0)
          {
            MessageForm msgs5 = new MessageForm("您使用的未发现加密锁，请检查加密锁是否正确安装！", 2);
            msgs5.ShowDialog(this);
            return;
          }

          var tempkeys = mns.First();
          var tempmn = tempkeys.Value;

          // The whole file is read as text. Read failures are handled by the catch below.
          uint returnvalue = Sense5.DownLoadD2c(tempmn, File.ReadAllText(lblSMFile.Text));


          if (returnvalue != 0)
          {
            // One specific return code gets its own message asking the user to unplug the lock;
            // every other nonzero code is shown with its number.
            if (returnvalue == 570425378)
            {
              MessageForm msgd2c = new MessageForm("非本单位锁串号，请拔掉锁再尝试！", 2);
              msgd2c.ShowDialog(this);
            }
            else
            {
              MessageForm msgd2c = new MessageForm("该锁升级失败！错误码：" + returnvalue, 2);
              msgd2c.ShowDialog(this);
            }
          }
          else
          {
            // After a successful write, the key is reloaded and the same six services are queried
            // in a different order. ErrorStr is ignored here.
            string time = "";
            // 加载加密锁信息
            Sense5.GetSense5Key(null);

            string DWName = "";
            //单位名称
            if (Sense5.GetDWName(ref DWName) == 0)
            {
              time += "您当前锁的使用单位为：" + DWName + "\n";
            }
            string DateStart = "";
            string DateEnd = "";
            string ErrorStr = "";
            if (Sense5.IsVipDateOk(Convert.ToUInt32(GlobalQingBiao.gSet.LicenseID.ChengXiKuServiceCode), ref DateStart, ref DateEnd, ref ErrorStr) == 0)
            {
              time += "有效使用期为：" + DateStart + "<br>至：" + DateEnd + "<br>";
            }
            if (Sense5.IsVipDateOk(Convert.ToUInt32(GlobalQingBiao.gSet.LicenseID.QingBiaoServiceCode), ref DateStart, ref DateEnd, ref ErrorStr) == 0)
            {
              time += "有效使用期为：" + DateStart + "<br>至：" + DateEnd + "<br>";
            }
            if (Sense5.IsVipDateOk(Convert.ToUInt32(GlobalQingBiao.gSet.LicenseID.AnBiaoServiceCode), ref DateStart, ref DateEnd, ref ErrorStr) == 0)
            {
              time += "有效使用期为：" + DateStart + "<br>至：" + DateEnd + "<br>";
            }
            if (Sense5.IsVipDateOk(Convert.ToUInt32(GlobalQingBiao.gSet.LicenseID.AnBiaoSLServiceCode), ref DateStart, ref DateEnd, ref ErrorStr) == 0)
            {
              time += "有效使用期为：" + DateStart + "<br>至：" + DateEnd + "<br>";
            }
            if (Sense5.IsVipDateOk(Convert.ToUInt32(GlobalQingBiao.gSet.LicenseID.AnBiaoJCServiceCode), ref DateStart, ref DateEnd, ref ErrorStr) == 0)
            {
              time += "有效使用期为：" + DateStart + "<br>至：" + DateEnd + "<br>";
            }
            if (Sense5.IsVipDateOk(Convert.ToUInt32(GlobalQingBiao.gSet.LicenseID.AnBiaoJLServiceCode), ref DateStart, ref DateEnd, ref ErrorStr) == 0)
            {
              time += "有效使用期为：" + DateStart + "<br>至：" + DateEnd + "<br>";
            }
            // The form closes only when at least one line was gathered; otherwise it stays open
            // after the warning.
            if (time != "")
            {
              MessageForm f = new MessageForm("已写入的软件有效使用期为：\n" + time, 1);
              f.ShowDialog(this);
              this.Close();
            }
            else
            {
              MessageForm msgd2c = new MessageForm("升级锁未授权任何产品！", 2);
              msgd2c.ShowDialog(this);
            }
          }
        }
        catch (Exception ex)
        {
          // The user sees a generic message, while the exception message and stack trace go to the
          // log.
          MessageForm msgd2c = new MessageForm("软件写锁失败！", 2);
          msgd2c.ShowDialog(this);
          Log.Write2LogFiles("软件写锁错误信息:" + ex.Message + Environment.NewLine + ex.StackTrace);
        }

      }

    }

    /// <summary>
    /// 取消升级
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnCancel_MouseClick(object sender, MouseEventArgs e)
    {
      // Only a left-button click closes the form.
      if (e.Button == MouseButtons.Left)
      {
        this.Close();
      }
    }

    #endregion
  }
}
