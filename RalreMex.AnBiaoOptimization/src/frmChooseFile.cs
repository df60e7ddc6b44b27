/*
 * Runs a modal dialog in which the user picks a check type, an optional area and one or more
 * files, then starts a comparison in frmCheckNew. On load, the saved area and type are read from
 * qbprogramconfig.ini beside the executable into the shared GlobalQingBiao.gPro, and the two combo
 * lists are filled. Later combo selections write their code and name back into gPro. The check
 * button tests the licence for the chosen type, validates the picked files and reads the unit
 * name. It may then unpack a "_tb" package and switch to its .sdf files, and it makes sure no file
 * is held open. Finally it opens frmCheckNew and saves the choices back to the ini.
 */
using DSkin;
using DSkin.Controls;
using DSkin.DirectUI;
using DSkin.Forms;
using Alvorio.CommonUI;
using Alvorio.CommonUI.Forms;
using Alvorio.QB.AnBiaoBizlogic;
using Alvorio.QB.QingBiaoHelper;
using Alvorio.QB.QingBiaoModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Alvorio.QB.ZLGLSenDog5;

namespace RalreMex.AnBiaoOptimization
{
	/// <summary>
	/// State is split between the public fields here, the label text of txtTechFilePath and the
	/// process-wide gPro. The Load handler must run before the check button, because the ini path
	/// is set there.
	/// </summary>
	public class frmChooseFile : DSkinForm
	{
		private IContainer components;

		private DSkinLabel lblSplit;

		private DSkinLabel lblClose;

		private DSkinLabel txtTechFilePath;

		private DSkinButton btnChooseTBFile;

		private DSkinBaseControl baseTBFilePath;

		private Label lblSelectTBFile;

		private DSkinButton btnCheck;

		private DSkinToolTip dSkinToolTip;

		private Label lblAsterisk;

		private Label label1;

		private Label label2;

		private DSkinComboBox comboArea;

		private DSkinComboBox comboType;

		private Label label3;

		private Label label4;

		/// <summary>
		/// This is null until the file dialog returns OK, and it is replaced, not appended to, on
		/// each later OK.
		/// </summary>
		public string[] selectFiles;

		/// <summary>
		/// This holds an extension without its leading dot. For a value "xyz", the dialog pattern
		/// is "*.xyz" and the package suffix tested is ".xyz_tb".
		/// </summary>
		public string Filter = ConfigurationManager.AppSettings["techFileFilter"];

		/// <summary>
		/// These hold the last saved values read from the ini. They are used only to seed gPro
		/// during load.
		/// </summary>
		public string initAreaCode = "";

		public string initAreaName = "";

		public string initTypeCode = "";

		public string initTypeName = "";

		/// <summary>
		/// This stays empty until LoadAreaInfo or LoadPorjectInfo sets it. Both set the same path,
		/// and btnCheck writes the saved choices to it.
		/// </summary>
		public string uisetPath = "";

		public frmChooseFile()
		{
			InitializeComponent();
		}

		/// <summary>
		/// This shows a multi-select file dialog. On OK it stores the paths and shows them joined.
		/// On cancel, the earlier selection and label are kept.
		/// </summary>
		private void btnChooseFile_MouseClick(object sender, MouseEventArgs e)
		{
			// Only left clicks act. Other buttons are ignored.
			if (e.Button != MouseButtons.Left)
			{
				return;
			}
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.Multiselect = true;
			openFileDialog.Title = "请选择软件的文件";
			// For Filter "xyz" this becomes "工程文件(*.xyz)|*.xyz", so only that one extension is
			// offered.
			openFileDialog.Filter = "工程文件(*." + Filter + ")|*." + Filter + "";
			openFileDialog.FileName = "";
			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				// selectFiles and the label are set together here. This keeps the placeholder test
				// in btnCheck tied to a non-null selectFiles.
				selectFiles = openFileDialog.FileNames;
				string joinedPaths = "";
				string[] fileNames = openFileDialog.FileNames;
				foreach (string pickedFile in fileNames)
				{
					// Every path gets a trailing ';'. The label trims it, but the tooltip keeps
					// it.
					joinedPaths = joinedPaths + pickedFile + ";";
				}
				// For the picks a.xyz and b.xyz, the label shows "a.xyz;b.xyz" and the tooltip
				// shows "a.xyz;b.xyz;".
				txtTechFilePath.Text = joinedPaths.TrimEnd(';');
				dSkinToolTip.SetToolTip(txtTechFilePath, joinedPaths);
			}
		}

		/// <summary>
		/// The checks run in a fixed order: licence, file choice, file existence, unit name,
		/// optional unpack, lock test, helper download, comparison and save. Each failed step shows
		/// or logs its reason and returns before any later step.
		/// </summary>
		private void btnCheck_MouseClick(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left)
			{
				return;
			}
			// Each check type needs its own licence service code. A type not listed here, such as
			// "DongFang", skips the licence check.
			if (Alvorio.QB.QingBiaoModel.GlobalQingBiao.gPro.ABTypeCode == "qingbiao" && !Alvorio.QB.ZLGLSenDog5.Sense5.DugeValidate(Convert.ToUInt32(Alvorio.QB.QingBiaoModel.GlobalQingBiao.gSet.LicenseID.AnBiaoSLServiceCode), this, true))
			{
				return;
			}
			if ((Alvorio.QB.QingBiaoModel.GlobalQingBiao.gPro.ABTypeCode == "sijia" || Alvorio.QB.QingBiaoModel.GlobalQingBiao.gPro.ABTypeCode == "guochan") && !Alvorio.QB.ZLGLSenDog5.Sense5.DugeValidate(Convert.ToUInt32(Alvorio.QB.QingBiaoModel.GlobalQingBiao.gSet.LicenseID.AnBiaoServiceCode), this, true))
			{
				return;
			}
			if (Alvorio.QB.QingBiaoModel.GlobalQingBiao.gPro.ABTypeCode == "jichu" && !Alvorio.QB.ZLGLSenDog5.Sense5.DugeValidate(Convert.ToUInt32(Alvorio.QB.QingBiaoModel.GlobalQingBiao.gSet.LicenseID.AnBiaoJCServiceCode), this, true))
			{
				return;
			}
			if (Alvorio.QB.QingBiaoModel.GlobalQingBiao.gPro.ABTypeCode == "JianLi" && !Alvorio.QB.ZLGLSenDog5.Sense5.DugeValidate(Convert.ToUInt32(Alvorio.QB.QingBiaoModel.GlobalQingBiao.gSet.LicenseID.AnBiaoJLServiceCode), this, true))
			{
				return;
			}
			// The label keeps this placeholder until files are chosen, so selectFiles is set
			// whenever this test passes.
			if (txtTechFilePath.Text.Equals("选择文件"))
			{
				new MessageForm("请选择 交底书 文件。", MessageType.Error).ShowDialog(this);
				return;
			}
			// This is a local reference to the picked list. It may be replaced further down by the
			// unpacked .sdf list, which leaves selectFiles itself untouched.
			string[] checkFiles = selectFiles;
			foreach (string pickedFile in checkFiles)
			{
				// A "_tb" hand-over file is rejected only when several files were picked. A single
				// "_tb" file passes here and is unpacked further down.
				if (checkFiles.Length > 1 && pickedFile.ToLower().EndsWith("." + Filter.ToLower() + "_tb"))
				{
					new MessageForm("请选择 交底书。 \r\n\r\n交底书为：\r\n  xxxx_TechExamFile." + Filter + "_tb", MessageType.Error).ShowDialog(this);
					return;
				}
				// The first path that no longer exists stops the whole check, even if other paths
				// are valid.
				if (!File.Exists(pickedFile))
				{
					new MessageForm("该计价文件,在您的电脑上不存在\r\n" + pickedFile, MessageType.Error).ShowDialog(this);
					return;
				}
			}
			// An empty name means ReadDWName has already logged the error and shown it to the
			// user.
			string dwName = ReadDWName();
			if (string.IsNullOrEmpty(dwName))
			{
				return;
			}
			// The name is stored in gPro before the unpack checks, so it stays set even if one of
			// them later returns.
			Alvorio.QB.QingBiaoModel.GlobalQingBiao.gPro.DWName = dwName;
			// This tests the label text, not selectFiles. The unpack branch runs only when the
			// label holds one path ending in "._tb". Several paths are joined with ';', so only
			// the last one's extension counts.
			if (txtTechFilePath.Text.ToLower().EndsWith("." + Filter.ToLower() + "_tb"))
			{
				// The AnJian folder is cleared first so no files from an earlier unpack are left
				// beside the new ones. If deleting fails, the error is logged and the check stops
				// without a message.
				string path = AppDomain.CurrentDomain.BaseDirectory + "AnJian";
				if (Directory.Exists(path))
				{
					try
					{
						Directory.Delete(path, recursive: true);
					}
					catch (Exception ex)
					{
						Alvorio.ZTBIntelligentEvaluation.Common.Log.Write2LogFiles("删除文件夹失败:\r\n" + ex.Message + Environment.NewLine + ex.StackTrace);
						return;
					}
				}
				// The helper's result is dynamic. XmlFilePath and ProjectFilePath are resolved
				// only at run time, so a missing member fails at run time, not at build.
				dynamic unpacked = new QBFileDecompressHelper().SeparateTB(txtTechFilePath.Text, AppDomain.CurrentDomain.BaseDirectory + "AnJian");
				// The unit name inside the unpacked XML is what gets compared with the name read
				// through Sense5.
				string techDwName = new Common().GetXMLProjectFileDWName(unpacked.XmlFilePath);
				// Both names pass through FormatDanWeiName before comparing, so differences that
				// it removes do not count as a mismatch.
				if (!QingBiaoCommonHelper.FormatDanWeiName(techDwName).Equals(QingBiaoCommonHelper.FormatDanWeiName(dwName)))
				{
					new MessageForm("交底书中的单位工程名称与正式工程不匹配，请使用安徽省计价软件进行导入操作。", MessageType.Error).ShowDialog(this);
					Alvorio.ZTBIntelligentEvaluation.Common.Log.Write2LogFiles("交底书中的单位工程名称：" + techDwName + " 正式工程名称：" + dwName);
					return;
				}
				// The Project folder is expected beside the unpacked project file. For example, a
				// ProjectFilePath of "C:\App\AnJian\p.ext" gives "C:\App\AnJian\Project".
				string directoryName = Path.GetDirectoryName(unpacked.ProjectFilePath) + "\\Project";
				if (!Directory.Exists(directoryName))
				{
					new MessageForm("交底书中的单位工程名称可以匹配正式工程，请使用安徽省计价软件进行导入操作。", MessageType.Error).ShowDialog(this);
					return;
				}
				// From here on, checkFiles holds the .sdf files of the unpacked Project folder instead
				// of the picked files. That is the list locked-checked below and handed to
				// frmCheckNew.
				checkFiles = Directory.GetFiles(directoryName, "*.sdf");
			}
			foreach (string checkFile in checkFiles)
			{
				// This starts true, so any exception while opening the file leaves the file
				// counted as locked.
				bool fileLocked = true;
				FileStream streamTest = null;
				try
				{
					// FileShare.None fails while any other process has the file open. fileLocked stays
					// true, so the first locked file shows a message and ends the check.
					streamTest = new FileStream(checkFile, FileMode.Open, FileAccess.Read, FileShare.None);
					fileLocked = false;
				}
				catch
				{
					new MessageForm(checkFile + "\r\n\r\n文件所在的工程在进行导入操作时未被关闭(虚拟版本号缓存文件没有删除)。提请服务商重新计算虚拟版本号，或者客户关闭该项目后重新进行文件导入。", MessageType.Error).ShowDialog(this);
				}
				finally
				{
					if (streamTest != null)
					{
						// The exclusive handle is released at once, so the next file and
						// frmCheckNew can open this file again.
						streamTest.Close();
					}
				}
				if (fileLocked)
				{
					return;
				}
			}
			try
			{
				// A failed download is only logged. The comparison still opens.
				DownDllHelper.DownQBToolAnBiao(ConfigurationManager.AppSettings["qbToolAnBiaoUrl"]);
			}
			catch (Exception ex2)
			{
				Alvorio.ZTBIntelligentEvaluation.Common.Log.Write2LogFiles("清单优化----" + ex2.Message + Environment.NewLine + ex2.StackTrace);
			}
			// ShowDialog blocks, so the ini writes below wait until the comparison window is
			// closed.
			new frmCheckNew(this)
			{
				filePath = checkFiles
			}.ShowDialog(this);
			// The choices are saved after the comparison dialog closes, whatever its outcome. They
			// are restored on the next load.
			RWIniHelper.WriteValue("AnBiaoOpt", "AreaCode", Alvorio.QB.QingBiaoModel.GlobalQingBiao.gPro.AreaCode, uisetPath);
			RWIniHelper.WriteValue("AnBiaoOpt", "AreaName", Alvorio.QB.QingBiaoModel.GlobalQingBiao.gPro.AreaName, uisetPath);
			RWIniHelper.WriteValue("AnBiaoOpt", "TypeCode", Alvorio.QB.QingBiaoModel.GlobalQingBiao.gPro.ABTypeCode, uisetPath);
			RWIniHelper.WriteValue("AnBiaoOpt", "TypeName", Alvorio.QB.QingBiaoModel.GlobalQingBiao.gPro.ABTypeName, uisetPath);
		}

		/// <summary>
		/// Load runs once before the form is shown. The combo lists are filled only here, so a
		/// second load would add duplicate items.
		/// </summary>
		private void frmChooseFile_Load(object sender, EventArgs e)
		{
			// The licence key is read before the lists are built.
			Sense5.GetSense5Key(null);
			// Area and type are loaded before comboAreaSelectShown, which reads ABTypeCode.
			LoadAreaInfo();
			LoadPorjectInfo();
			comboAreaSelectShown();
		}

        /// <summary>
        /// This also fires when LoadAreaInfo sets SelectedIndex, which keeps gPro in step with the
        /// visible item.
        /// </summary>
        private void comboArea_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The Tag of each item holds the code. The visible text holds the name.
			Alvorio.QB.QingBiaoModel.GlobalQingBiao.gPro.AreaCode = comboArea.Items[comboArea.SelectedIndex].Tag.ToString();
			Alvorio.QB.QingBiaoModel.GlobalQingBiao.gPro.AreaName = comboArea.Text;
		}

        private void comboType_SelectedIndexChanged(object sender, EventArgs e)
		{
			Alvorio.QB.QingBiaoModel.GlobalQingBiao.gPro.ABTypeCode = comboType.Items[comboType.SelectedIndex].Tag.ToString();
			Alvorio.QB.QingBiaoModel.GlobalQingBiao.gPro.ABTypeName = comboType.Text;
			// A change of type can hide or show the area choice, so visibility is worked out again
			// on every type change.
			comboAreaSelectShown();
		}

        /// <summary>
        /// This is called from Load and from every type change. It reads only gPro.ABTypeCode, so
        /// it needs gPro to be set first.
        /// </summary>
        private void comboAreaSelectShown()
		{
			// These types hide the optional area choice. Their stored AreaCode is still saved.
			if (Alvorio.QB.QingBiaoModel.GlobalQingBiao.gPro.ABTypeCode == "guochan" || Alvorio.QB.QingBiaoModel.GlobalQingBiao.gPro.ABTypeCode == "jichu" || Alvorio.QB.QingBiaoModel.GlobalQingBiao.gPro.ABTypeCode == "JianLi" || Alvorio.QB.QingBiaoModel.GlobalQingBiao.gPro.ABTypeCode == "DongFang")
			{
				label1.Visible = false;
				label2.Visible = false;
				comboArea.Visible = false;
			}
			else
			{
				label1.Visible = true;
				label2.Visible = true;
				comboArea.Visible = true;
			}
		}

        /// <summary>
        /// Fills comboArea from gSet.Instance.AreasInfo in list order, and selects the item whose
        /// name matches the saved or default area.
        /// </summary>
        private void LoadAreaInfo()
		{
			// This is the same ini path that btnCheck writes to, built from the application base
			// directory.
			uisetPath = AppDomain.CurrentDomain.BaseDirectory + "qbprogramconfig.ini";
			initAreaCode = RWIniHelper.ReadValue("AnBiaoOpt", "AreaCode", uisetPath);
			initAreaName = RWIniHelper.ReadValue("AnBiaoOpt", "AreaName", uisetPath);
			if (string.IsNullOrEmpty(initAreaCode))
			{
				// With no saved area, the first configured area is used, so AreasInfo must not be
				// empty.
				Alvorio.QB.QingBiaoModel.GlobalQingBiao.gPro.AreaName = Alvorio.QB.QingBiaoModel.GlobalQingBiao.gSet.Instance.AreasInfo[0].AreaSmallName;
				Alvorio.QB.QingBiaoModel.GlobalQingBiao.gPro.AreaCode = Alvorio.QB.QingBiaoModel.GlobalQingBiao.gSet.Instance.AreasInfo[0].AreaCode;
			}
			else
			{
				Alvorio.QB.QingBiaoModel.GlobalQingBiao.gPro.AreaName = initAreaName;
				Alvorio.QB.QingBiaoModel.GlobalQingBiao.gPro.AreaCode = initAreaCode;
			}
			// One item is added per area, so areaIndex always matches that item's position in
			// comboArea.Items.
			int areaIndex = 0;
			foreach (Area item in Alvorio.QB.QingBiaoModel.GlobalQingBiao.gSet.Instance.AreasInfo)
			{
				DuiLabel duiLabel = new DuiLabel();
				duiLabel.AutoEllipsis = true;
				((DuiBaseControl)duiLabel).Font = new Font("微软雅黑", 12f, FontStyle.Regular, GraphicsUnit.Point);
				((DuiBaseControl)duiLabel).ForeColor = Color.FromArgb(153, 153, 153);
				((DuiBaseControl)duiLabel).Size = new Size(200, 30);
				((DuiBaseControl)duiLabel).Tag = item.AreaCode;
				((DuiBaseControl)duiLabel).Text = item.AreaSmallName;
				// Only this one display name gets a longer tooltip. Every other area uses its own
				// name as the tooltip.
				if (((DuiBaseControl)duiLabel).Text == "安徽省")
				{
					((DuiBaseControl)duiLabel).ToolTip = "安徽省(清单及常用)";
				}
				else
				{
					((DuiBaseControl)duiLabel).ToolTip = ((DuiBaseControl)duiLabel).Text;
				}
				((DuiBaseControl)duiLabel).Cursor = Cursors.Hand;
				duiLabel.TextAlign = ContentAlignment.MiddleLeft;
				duiLabel.TextInnerPadding = new Padding(10, 5, 0, 5);
				// The same label goes into Items and InnerListBox.Items in one step, so both lists
				// keep the same order. The change handler reads the Tag from Items by
				// SelectedIndex.
				comboArea.Items.Add(duiLabel);
				comboArea.InnerListBox.Items.Add(duiLabel);
				// The saved selection is matched by name, not code. Setting SelectedIndex raises
				// SelectedIndexChanged, which writes gPro again from the item.
				if (Alvorio.QB.QingBiaoModel.GlobalQingBiao.gPro.AreaName.Equals(item.AreaSmallName))
				{
					comboArea.SelectedIndex = areaIndex;
				}
				areaIndex++;
			}
		}

        /// <summary>
        /// This mirrors LoadAreaInfo for the check types. The list is fixed here rather than read
        /// from configuration.
        /// </summary>
        private void LoadPorjectInfo()
		{
			uisetPath = AppDomain.CurrentDomain.BaseDirectory + "qbprogramconfig.ini";
			initTypeCode = RWIniHelper.ReadValue("AnBiaoOpt", "TypeCode", uisetPath);
			initTypeName = RWIniHelper.ReadValue("AnBiaoOpt", "TypeName", uisetPath);
			// When no code is saved, the first entry, "qingbiao", becomes the default in gPro, and
			// its name matches the first list item.
			if (string.IsNullOrEmpty(initTypeCode))
			{
				Alvorio.QB.QingBiaoModel.GlobalQingBiao.gPro.ABTypeName = "清标检查";
				Alvorio.QB.QingBiaoModel.GlobalQingBiao.gPro.ABTypeCode = "qingbiao";
			}
			else
			{
				Alvorio.QB.QingBiaoModel.GlobalQingBiao.gPro.ABTypeName = initTypeName;
				Alvorio.QB.QingBiaoModel.GlobalQingBiao.gPro.ABTypeCode = initTypeCode;
			}
			int typeIndex = 0;
			// The order of this dictionary is the order of the list. The saved type is matched by
			// its display name.
			foreach (KeyValuePair<string, string> item in new Dictionary<string, string>
			{
				{
					"qingbiao",
					"清标检查"
				},
				{
					"sijia",
					"招标控制价设计文件审查"
				},
				{
					"guochan",
					"施工图预算/招标控制价"
				},
				{
					"jichu",
					"施工招标/竣工结算"
				},
				{
					"JianLi",
					"造价咨询"
				}
			})
			{
				// Each Tag is a dictionary key, which the type handler copies into
				// gPro.ABTypeCode. The licence checks and the visibility rules compare against
				// these same keys.
				DuiLabel duiLabel = new DuiLabel();
				duiLabel.AutoEllipsis = true;
				((DuiBaseControl)duiLabel).Font = new Font("微软雅黑", 12f, FontStyle.Regular, GraphicsUnit.Point);
				((DuiBaseControl)duiLabel).ForeColor = Color.FromArgb(153, 153, 153);
				((DuiBaseControl)duiLabel).Size = new Size(200, 30);
				((DuiBaseControl)duiLabel).Tag = item.Key;
				((DuiBaseControl)duiLabel).Text = item.Value;
				((DuiBaseControl)duiLabel).ToolTip = ((DuiBaseControl)duiLabel).Text;
				((DuiBaseControl)duiLabel).Cursor = Cursors.Hand;
				duiLabel.TextAlign = ContentAlignment.MiddleLeft;
				duiLabel.TextInnerPadding = new Padding(10, 5, 0, 5);
				comboType.Items.Add(duiLabel);
				comboType.InnerListBox.Items.Add(duiLabel);
				// If the saved name matches no entry, nothing is selected, but gPro keeps the
				// saved code.
				if (Alvorio.QB.QingBiaoModel.GlobalQingBiao.gPro.ABTypeName.Equals(item.Value))
				{
					// This selects the matching position, as in the area list. The type handler
					// then rewrites gPro and updates the area visibility.
					comboType.SelectedIndex = typeIndex;
				}
				typeIndex++;
			}
		}

        /// <summary>
        /// Returns the unit name, or "" after logging and showing an error. Callers treat "" as a
        /// reason to stop.
        /// </summary>
        private string ReadDWName()
		{
			string dwName = "";
			// The name comes back through the ref argument, and the return value is a status code,
			// where zero means success.
			uint dWName = Sense5.GetDWName(ref dwName);
			// Any non-zero return code from GetDWName is an error. An empty string is returned so
			// the caller stops.
			if (dWName != 0)
			{
				Alvorio.ZTBIntelligentEvaluation.Common.Log.Write2LogFiles("配置文件不是正确环境下打开时的错误代码 " + dWName);
				new MessageForm("配置文件不是正确环境下打开时的错误代码,请联系您公司的服务商。", MessageType.Error).ShowDialog(this);
				return "";
			}
			return dwName;
		}

        /// <summary>
        /// Only a left click closes the form. Other buttons do nothing.
        /// </summary>
        private void lblClose_MouseClick(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				Close();
			}
		}

        /// <summary>
        /// Disposing components also disposes the tooltip, which was created with that container.
        /// </summary>
        protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

        /// <summary>
        /// This lays out the fixed-size dialog and wires the handlers. It also sets the label
        /// placeholder text "选择文件", which btnCheck compares against to tell whether files were
        /// chosen.
        /// </summary>
        private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmChooseFile));
			this.lblSplit = new DSkin.Controls.DSkinLabel();
			this.lblClose = new DSkin.Controls.DSkinLabel();
			this.txtTechFilePath = new DSkin.Controls.DSkinLabel();
			this.btnChooseTBFile = new DSkin.Controls.DSkinButton();
			this.baseTBFilePath = new DSkin.Controls.DSkinBaseControl();
			this.lblSelectTBFile = new System.Windows.Forms.Label();
			this.btnCheck = new DSkin.Controls.DSkinButton();
			this.dSkinToolTip = new DSkin.Controls.DSkinToolTip(this.components);
			this.lblAsterisk = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.comboArea = new DSkin.Controls.DSkinComboBox();
			this.comboType = new DSkin.Controls.DSkinComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.comboArea.InnerListBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.comboType.InnerListBox)).BeginInit();
			this.SuspendLayout();
			// 
			// lblSplit
			// 
			this.lblSplit.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(223)))), ((int)(((byte)(231)))), ((int)(((byte)(234)))));
			this.lblSplit.Location = new System.Drawing.Point(20, 55);
			this.lblSplit.Margin = new System.Windows.Forms.Padding(0);
			this.lblSplit.Name = "lblSplit";
			this.lblSplit.Size = new System.Drawing.Size(590, 1);
			this.lblSplit.TabIndex = 73;
			// 
			// lblClose
			// 
			this.lblClose.BackgroundImage = global::RalreMex.AnBiaoOptimization.Properties.Resources.confimDialogClose;
			this.lblClose.Cursor = System.Windows.Forms.Cursors.Hand;
			this.lblClose.Location = new System.Drawing.Point(592, 24);
			this.lblClose.Name = "lblClose";
			this.lblClose.Size = new System.Drawing.Size(14, 14);
			this.lblClose.TabIndex = 72;
			this.lblClose.MouseClick += new System.Windows.Forms.MouseEventHandler(this.lblClose_MouseClick);
			// 
			// txtTechFilePath
			// 
			this.txtTechFilePath.AutoEllipsis = true;
			this.txtTechFilePath.AutoSize = false;
			this.txtTechFilePath.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
			this.txtTechFilePath.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(153)))), ((int)(((byte)(153)))), ((int)(((byte)(153)))));
			this.txtTechFilePath.Location = new System.Drawing.Point(79, 217);
			this.txtTechFilePath.Name = "txtTechFilePath";
			this.txtTechFilePath.Size = new System.Drawing.Size(371, 22);
			this.txtTechFilePath.TabIndex = 122;
			this.txtTechFilePath.Text = "选择文件";
			this.txtTechFilePath.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// btnChooseTBFile
			// 
			this.btnChooseTBFile.AdaptImage = true;
			this.btnChooseTBFile.BaseColor = System.Drawing.Color.FromArgb(((int)(((byte)(61)))), ((int)(((byte)(146)))), ((int)(((byte)(245)))));
			this.btnChooseTBFile.ButtonBorderColor = System.Drawing.Color.Gray;
			this.btnChooseTBFile.ButtonBorderWidth = 1;
			this.btnChooseTBFile.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnChooseTBFile.DialogResult = System.Windows.Forms.DialogResult.None;
			this.btnChooseTBFile.Font = new System.Drawing.Font("微软雅黑", 13F);
			this.btnChooseTBFile.ForeColor = System.Drawing.Color.White;
			this.btnChooseTBFile.HoverColor = System.Drawing.Color.Empty;
			this.btnChooseTBFile.HoverImage = null;
			this.btnChooseTBFile.IsPureColor = true;
			this.btnChooseTBFile.Location = new System.Drawing.Point(477, 207);
			this.btnChooseTBFile.Margin = new System.Windows.Forms.Padding(0);
			this.btnChooseTBFile.Name = "btnChooseTBFile";
			this.btnChooseTBFile.NormalImage = null;
			this.btnChooseTBFile.PressColor = System.Drawing.Color.Empty;
			this.btnChooseTBFile.PressedImage = null;
			this.btnChooseTBFile.Radius = 3;
			this.btnChooseTBFile.ShowButtonBorder = false;
			this.btnChooseTBFile.Size = new System.Drawing.Size(90, 42);
			this.btnChooseTBFile.TabIndex = 121;
			this.btnChooseTBFile.Text = "请选择";
			this.btnChooseTBFile.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.btnChooseTBFile.TextPadding = 0;
			this.btnChooseTBFile.MouseClick += new System.Windows.Forms.MouseEventHandler(this.btnChooseFile_MouseClick);
			// 
			// baseTBFilePath
			// 
			this.baseTBFilePath.BackColor = System.Drawing.Color.White;
			this.baseTBFilePath.Borders.AllColor = System.Drawing.Color.FromArgb(((int)(((byte)(195)))), ((int)(((byte)(209)))), ((int)(((byte)(233)))));
			this.baseTBFilePath.Borders.AllWidth = 0;
			this.baseTBFilePath.Borders.BottomColor = System.Drawing.Color.FromArgb(((int)(((byte)(195)))), ((int)(((byte)(209)))), ((int)(((byte)(233)))));
			this.baseTBFilePath.Borders.BottomWidth = 0;
			this.baseTBFilePath.Borders.LeftColor = System.Drawing.Color.FromArgb(((int)(((byte)(195)))), ((int)(((byte)(209)))), ((int)(((byte)(233)))));
			this.baseTBFilePath.Borders.LeftWidth = 0;
			this.baseTBFilePath.Borders.RightColor = System.Drawing.Color.FromArgb(((int)(((byte)(195)))), ((int)(((byte)(209)))), ((int)(((byte)(233)))));
			this.baseTBFilePath.Borders.RightWidth = 0;
			this.baseTBFilePath.Borders.TopColor = System.Drawing.Color.FromArgb(((int)(((byte)(195)))), ((int)(((byte)(209)))), ((int)(((byte)(233)))));
			this.baseTBFilePath.Borders.TopWidth = 0;
			this.baseTBFilePath.DuiBackgroundRender.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(195)))), ((int)(((byte)(209)))), ((int)(((byte)(233)))));
			this.baseTBFilePath.DuiBackgroundRender.Radius = 5;
			this.baseTBFilePath.DuiBackgroundRender.RenderBorders = true;
			this.baseTBFilePath.Location = new System.Drawing.Point(70, 207);
			this.baseTBFilePath.Margin = new System.Windows.Forms.Padding(0);
			this.baseTBFilePath.Name = "baseTBFilePath";
			this.baseTBFilePath.Size = new System.Drawing.Size(390, 42);
			this.baseTBFilePath.TabIndex = 120;
			// 
			// lblSelectTBFile
			// 
			this.lblSelectTBFile.AutoSize = true;
			this.lblSelectTBFile.Font = new System.Drawing.Font("微软雅黑", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.lblSelectTBFile.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
			this.lblSelectTBFile.Location = new System.Drawing.Point(84, 174);
			this.lblSelectTBFile.Margin = new System.Windows.Forms.Padding(0);
			this.lblSelectTBFile.Name = "lblSelectTBFile";
			this.lblSelectTBFile.Size = new System.Drawing.Size(244, 24);
			this.lblSelectTBFile.TabIndex = 119;
			this.lblSelectTBFile.Text = "请选择用于正式对比的交底书文件";
			this.lblSelectTBFile.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// btnCheck
			// 
			this.btnCheck.AdaptImage = true;
			this.btnCheck.BaseColor = System.Drawing.Color.Transparent;
			this.btnCheck.ButtonBorderColor = System.Drawing.Color.Transparent;
			this.btnCheck.ButtonBorderWidth = 0;
			this.btnCheck.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnCheck.DialogResult = System.Windows.Forms.DialogResult.None;
			this.btnCheck.Font = new System.Drawing.Font("微软雅黑", 12.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
			this.btnCheck.ForeColor = System.Drawing.Color.White;
			this.btnCheck.HoverColor = System.Drawing.Color.Empty;
			this.btnCheck.HoverImage = global::RalreMex.AnBiaoOptimization.Properties.Resources.buttoncheck_hover;
			this.btnCheck.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.btnCheck.IsPureColor = true;
			this.btnCheck.Location = new System.Drawing.Point(229, 276);
			this.btnCheck.Margin = new System.Windows.Forms.Padding(0);
			this.btnCheck.Name = "btnCheck";
			this.btnCheck.NormalImage = global::RalreMex.AnBiaoOptimization.Properties.Resources.buttoncheck;
			this.btnCheck.PressColor = System.Drawing.Color.Empty;
			this.btnCheck.PressedImage = null;
			this.btnCheck.Radius = 3;
			this.btnCheck.ShowButtonBorder = false;
			this.btnCheck.Size = new System.Drawing.Size(175, 42);
			this.btnCheck.TabIndex = 123;
			this.btnCheck.Text = "对比";
			this.btnCheck.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.btnCheck.TextPadding = 0;
			this.btnCheck.MouseClick += new System.Windows.Forms.MouseEventHandler(this.btnCheck_MouseClick);
			// 
			// dSkinToolTip
			// 
			this.dSkinToolTip.AutoPopDelay = 5000;
			this.dSkinToolTip.BackColor = System.Drawing.Color.White;
			this.dSkinToolTip.Border = System.Drawing.Color.Transparent;
			this.dSkinToolTip.InitialDelay = 500;
			this.dSkinToolTip.Opacity = 0.9D;
			this.dSkinToolTip.OwnerDraw = true;
			this.dSkinToolTip.ReshowDelay = 800;
			this.dSkinToolTip.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
			// 
			// lblAsterisk
			// 
			this.lblAsterisk.AutoSize = true;
			this.lblAsterisk.Font = new System.Drawing.Font("微软雅黑", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
			this.lblAsterisk.ForeColor = System.Drawing.Color.Red;
			this.lblAsterisk.Location = new System.Drawing.Point(68, 174);
			this.lblAsterisk.Margin = new System.Windows.Forms.Padding(0);
			this.lblAsterisk.Name = "lblAsterisk";
			this.lblAsterisk.Size = new System.Drawing.Size(21, 25);
			this.lblAsterisk.TabIndex = 124;
			this.lblAsterisk.Text = "*";
			this.lblAsterisk.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("微软雅黑", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
			this.label1.ForeColor = System.Drawing.Color.Red;
			this.label1.Location = new System.Drawing.Point(362, 81);
			this.label1.Margin = new System.Windows.Forms.Padding(0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(21, 25);
			this.label1.TabIndex = 129;
			this.label1.Text = "*";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Font = new System.Drawing.Font("微软雅黑", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.label2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
			this.label2.Location = new System.Drawing.Point(378, 81);
			this.label2.Margin = new System.Windows.Forms.Padding(0);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(154, 24);
			this.label2.TabIndex = 127;
			this.label2.Text = "地区专业(可选)";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// comboArea
			// 
			this.comboArea.AdaptImage = true;
			this.comboArea.AutoDrawSelecedItem = true;
			this.comboArea.BaseColor = System.Drawing.Color.Empty;
			this.comboArea.Borders.AllColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(209)))), ((int)(((byte)(233)))));
			this.comboArea.Borders.AllWidth = 0;
			this.comboArea.Borders.BottomColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(209)))), ((int)(((byte)(233)))));
			this.comboArea.Borders.BottomWidth = 0;
			this.comboArea.Borders.LeftColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(209)))), ((int)(((byte)(233)))));
			this.comboArea.Borders.LeftWidth = 0;
			this.comboArea.Borders.RightColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(209)))), ((int)(((byte)(233)))));
			this.comboArea.Borders.RightWidth = 0;
			this.comboArea.Borders.TopColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(209)))), ((int)(((byte)(233)))));
			this.comboArea.Borders.TopWidth = 0;
			this.comboArea.ButtonBorderColor = System.Drawing.Color.Empty;
			this.comboArea.ButtonBorderWidth = 1;
			this.comboArea.Cursor = System.Windows.Forms.Cursors.Hand;
			this.comboArea.DialogResult = System.Windows.Forms.DialogResult.None;
			this.comboArea.DuiBackgroundRender.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(195)))), ((int)(((byte)(209)))), ((int)(((byte)(233)))));
			this.comboArea.DuiBackgroundRender.Radius = 5;
			this.comboArea.DuiBackgroundRender.RenderBorders = true;
			this.comboArea.Font = new System.Drawing.Font("微软雅黑", 12F);
			this.comboArea.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(153)))), ((int)(((byte)(153)))), ((int)(((byte)(153)))));
			this.comboArea.HoverColor = System.Drawing.Color.Empty;
			this.comboArea.HoverImage = null;
			this.comboArea.InnerListBox.BackColor = System.Drawing.Color.White;
			this.comboArea.InnerListBox.Borders.BottomColor = System.Drawing.Color.FromArgb(((int)(((byte)(195)))), ((int)(((byte)(209)))), ((int)(((byte)(233)))));
			this.comboArea.InnerListBox.Borders.LeftColor = System.Drawing.Color.FromArgb(((int)(((byte)(195)))), ((int)(((byte)(209)))), ((int)(((byte)(233)))));
			this.comboArea.InnerListBox.Borders.RightColor = System.Drawing.Color.FromArgb(((int)(((byte)(195)))), ((int)(((byte)(209)))), ((int)(((byte)(233)))));
			this.comboArea.InnerListBox.Borders.TopColor = System.Drawing.Color.FromArgb(((int)(((byte)(195)))), ((int)(((byte)(209)))), ((int)(((byte)(233)))));
			this.comboArea.InnerListBox.Font = new System.Drawing.Font("微软雅黑", 12F);
			this.comboArea.InnerListBox.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(153)))), ((int)(((byte)(153)))), ((int)(((byte)(153)))));
			this.comboArea.InnerListBox.Location = new System.Drawing.Point(0, 0);
			this.comboArea.InnerListBox.Name = "";
			this.comboArea.InnerListBox.Padding = new System.Windows.Forms.Padding(5);
			this.comboArea.InnerListBox.ScrollBarWidth = 5;
			this.comboArea.InnerListBox.TabIndex = 0;
			this.comboArea.InnerListBox.Value = 0D;
			this.comboArea.IsDrawText = false;
			this.comboArea.IsPureColor = true;
			this.comboArea.ItemHoverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(246)))), ((int)(((byte)(255)))));
			this.comboArea.Location = new System.Drawing.Point(364, 114);
			this.comboArea.Margin = new System.Windows.Forms.Padding(0);
			this.comboArea.Name = "comboArea";
			this.comboArea.NormalImage = null;
			this.comboArea.Padding = new System.Windows.Forms.Padding(5, 0, 5, 0);
			this.comboArea.PaddingLeft = 2;
			this.comboArea.PressColor = System.Drawing.Color.Empty;
			this.comboArea.PressedImage = null;
			this.comboArea.Radius = 5;
			this.comboArea.SelectedIndex = -1;
			this.comboArea.ShowArrow = true;
			this.comboArea.ShowButtonBorder = true;
			this.comboArea.Size = new System.Drawing.Size(204, 42);
			this.comboArea.TabIndex = 154;
			this.comboArea.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.comboArea.TextPadding = 3;
			this.comboArea.ToolStripDropDown.BorderColor = System.Drawing.Color.Empty;
			this.comboArea.ToolStripDropDown.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
			this.comboArea.ToolStripDropDown.MinimumSize = new System.Drawing.Size(18, 18);
			this.comboArea.ToolStripDropDown.Name = "";
			this.comboArea.ToolStripDropDown.Padding = new System.Windows.Forms.Padding(0);
			this.comboArea.ToolStripDropDown.Resizable = false;
			this.comboArea.ToolStripDropDown.ResizeGridColor = System.Drawing.Color.White;
			this.comboArea.ToolStripDropDown.ResizeGridSize = new System.Drawing.Size(16, 16);
			this.comboArea.ToolStripDropDown.Size = new System.Drawing.Size(18, 18);
			this.comboArea.ToolStripDropDown.WhereIsResizeGrid = DSkin.ResizeGridLocation.NorthWest;
			this.comboArea.SelectedIndexChanged += new System.EventHandler(this.comboArea_SelectedIndexChanged);
			// 
			// comboType
			// 
			this.comboType.AdaptImage = true;
			this.comboType.AutoDrawSelecedItem = true;
			this.comboType.BaseColor = System.Drawing.Color.Empty;
			this.comboType.Borders.AllColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(209)))), ((int)(((byte)(233)))));
			this.comboType.Borders.AllWidth = 0;
			this.comboType.Borders.BottomColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(209)))), ((int)(((byte)(233)))));
			this.comboType.Borders.BottomWidth = 0;
			this.comboType.Borders.LeftColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(209)))), ((int)(((byte)(233)))));
			this.comboType.Borders.LeftWidth = 0;
			this.comboType.Borders.RightColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(209)))), ((int)(((byte)(233)))));
			this.comboType.Borders.RightWidth = 0;
			this.comboType.Borders.TopColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(209)))), ((int)(((byte)(233)))));
			this.comboType.Borders.TopWidth = 0;
			this.comboType.ButtonBorderColor = System.Drawing.Color.Empty;
			this.comboType.ButtonBorderWidth = 1;
			this.comboType.Cursor = System.Windows.Forms.Cursors.Hand;
			this.comboType.DialogResult = System.Windows.Forms.DialogResult.None;
			this.comboType.DuiBackgroundRender.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(195)))), ((int)(((byte)(209)))), ((int)(((byte)(233)))));
			this.comboType.DuiBackgroundRender.Radius = 5;
			this.comboType.DuiBackgroundRender.RenderBorders = true;
			this.comboType.Font = new System.Drawing.Font("微软雅黑", 12F);
			this.comboType.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(153)))), ((int)(((byte)(153)))), ((int)(((byte)(153)))));
			this.comboType.HoverColor = System.Drawing.Color.Empty;
			this.comboType.HoverImage = null;
			this.comboType.InnerListBox.BackColor = System.Drawing.Color.White;
			this.comboType.InnerListBox.Borders.BottomColor = System.Drawing.Color.FromArgb(((int)(((byte)(195)))), ((int)(((byte)(209)))), ((int)(((byte)(233)))));
			this.comboType.InnerListBox.Borders.LeftColor = System.Drawing.Color.FromArgb(((int)(((byte)(195)))), ((int)(((byte)(209)))), ((int)(((byte)(233)))));
			this.comboType.InnerListBox.Borders.RightColor = System.Drawing.Color.FromArgb(((int)(((byte)(195)))), ((int)(((byte)(209)))), ((int)(((byte)(233)))));
			this.comboType.InnerListBox.Borders.TopColor = System.Drawing.Color.FromArgb(((int)(((byte)(195)))), ((int)(((byte)(209)))), ((int)(((byte)(233)))));
			this.comboType.InnerListBox.Font = new System.Drawing.Font("微软雅黑", 12F);
			this.comboType.InnerListBox.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(153)))), ((int)(((byte)(153)))), ((int)(((byte)(153)))));
			this.comboType.InnerListBox.Location = new System.Drawing.Point(0, 0);
			this.comboType.InnerListBox.Name = "";
			this.comboType.InnerListBox.Padding = new System.Windows.Forms.Padding(5);
			this.comboType.InnerListBox.ScrollBarWidth = 5;
			this.comboType.InnerListBox.TabIndex = 0;
			this.comboType.InnerListBox.Value = 0D;
			this.comboType.IsDrawText = false;
			this.comboType.IsPureColor = true;
			this.comboType.ItemHoverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(246)))), ((int)(((byte)(255)))));
			this.comboType.Location = new System.Drawing.Point(70, 114);
			this.comboType.Margin = new System.Windows.Forms.Padding(0);
			this.comboType.Name = "comboType";
			this.comboType.NormalImage = null;
			this.comboType.Padding = new System.Windows.Forms.Padding(5, 0, 5, 0);
			this.comboType.PaddingLeft = 2;
			this.comboType.PressColor = System.Drawing.Color.Empty;
			this.comboType.PressedImage = null;
			this.comboType.Radius = 5;
			this.comboType.SelectedIndex = -1;
			this.comboType.ShowArrow = true;
			this.comboType.ShowButtonBorder = true;
			this.comboType.Size = new System.Drawing.Size(204, 42);
			this.comboType.TabIndex = 157;
			this.comboType.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.comboType.TextPadding = 3;
			this.comboType.ToolStripDropDown.BorderColor = System.Drawing.Color.Empty;
			this.comboType.ToolStripDropDown.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
			this.comboType.ToolStripDropDown.MinimumSize = new System.Drawing.Size(18, 18);
			this.comboType.ToolStripDropDown.Name = "";
			this.comboType.ToolStripDropDown.Padding = new System.Windows.Forms.Padding(0);
			this.comboType.ToolStripDropDown.Resizable = false;
			this.comboType.ToolStripDropDown.ResizeGridColor = System.Drawing.Color.White;
			this.comboType.ToolStripDropDown.ResizeGridSize = new System.Drawing.Size(16, 16);
			this.comboType.ToolStripDropDown.Size = new System.Drawing.Size(18, 18);
			this.comboType.ToolStripDropDown.WhereIsResizeGrid = DSkin.ResizeGridLocation.NorthWest;
			this.comboType.SelectedIndexChanged += new System.EventHandler(this.comboType_SelectedIndexChanged);
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Font = new System.Drawing.Font("微软雅黑", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
			this.label3.ForeColor = System.Drawing.Color.Red;
			this.label3.Location = new System.Drawing.Point(68, 80);
			this.label3.Margin = new System.Windows.Forms.Padding(0);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(21, 25);
			this.label3.TabIndex = 156;
			this.label3.Text = "*";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Font = new System.Drawing.Font("微软雅黑", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.label4.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
			this.label4.Location = new System.Drawing.Point(84, 80);
			this.label4.Margin = new System.Windows.Forms.Padding(0);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(190, 24);
			this.label4.TabIndex = 155;
			this.label4.Text = "所属专业(清批方式)";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// frmChooseFile
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.BackColor = System.Drawing.Color.White;
			this.CanResize = false;
			this.CaptionColor = System.Drawing.Color.FromArgb(((int)(((byte)(61)))), ((int)(((byte)(146)))), ((int)(((byte)(245)))));
			this.CaptionFont = new System.Drawing.Font("微软雅黑", 15F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold))));
			this.CaptionOffset = new System.Drawing.Point(12, 12);
			this.ClientSize = new System.Drawing.Size(630, 350);
			this.Controls.Add(this.comboType);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.comboArea);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.lblAsterisk);
			this.Controls.Add(this.btnCheck);
			this.Controls.Add(this.txtTechFilePath);
			this.Controls.Add(this.btnChooseTBFile);
			this.Controls.Add(this.baseTBFilePath);
			this.Controls.Add(this.lblSelectTBFile);
			this.Controls.Add(this.lblSplit);
			this.Controls.Add(this.lblClose);
			this.DoubleClickMaximized = false;
			this.DrawIcon = false;
			this.EnableAnimation = false;
			this.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(63)))), ((int)(((byte)(150)))), ((int)(((byte)(252)))));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$Icon")));
			this.Name = "frmChooseFile";
			this.ShadowColor = System.Drawing.Color.Gray;
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ShowShadow = true;
			this.ShowSystemButtons = false;
			this.Text = "选择";
			this.Load += new System.EventHandler(this.frmChooseFile_Load);
			((System.ComponentModel.ISupportInitialize)(this.comboArea.InnerListBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.comboType.InnerListBox)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		
	}
}
