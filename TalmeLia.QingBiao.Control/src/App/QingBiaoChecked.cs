/*
 * Result dialog for a bid-section check: on load it shows a success or warning icon and message
 * chosen by the message type passed to the constructor, then has QingBiaoCheckFormHelper fill the
 * bid-document info labels. The detail buttons open a QingBiaoResult dialog owned by the launching
 * form, passing the stored flags and XSD message. The copy button has the helper copy the info and
 * reports the outcome. The close button calls GlobalQingBiao.InitQB before closing.
 */
using DSkin;
using DSkin.Controls;
using DSkin.Forms;
using System;
using System.Drawing;
using System.Windows.Forms;
using Alvorio.CommonUI.Forms;
using Alvorio.CommonUI;
using Alvorio.XSDHelper;
using Alvorio.QB.QingBiaoFormHelper;


namespace TalmeLia.QingBiao.Control.App
{
    public partial class QingBiaoChecked : DSkinForm
    {
        /// <summary>
        /// 1 means success and 2 means warning; any other value leaves the designer's icon and text
        /// and skips binding the info labels.
        /// </summary>
        int _msgType = 0;
        int _errCnt = 0;
        bool _IsYSQD = false;
        string _XsdMsg = "";
        DSkinForm _baseForm;
        Alvorio.QB.QingBiaoFormHelper.QingBiaoCheckFormHelper qbCheckFomrHelper;
        /// <summary>
        /// Only the designer controls are set up here; _msgType stays 0, so Load shows neither
        /// state and the helper is not created.
        /// </summary>
        public QingBiaoChecked()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 加载标段检查界面
        /// </summary>
        /// <param name="msgType">消息类型：1:成功 2：警告</param>
        /// <param name="errCnt">警告数量</param>
        /// <param name="baseForm">启动界面</param>
        /// <param name="IsYSQD">是否需要骑点</param>
        /// <param name="XsdMsg">xsd的结果信息</param>
        public QingBiaoChecked(int msgType, int errCnt, DSkinForm baseForm, bool IsYSQD, string XsdMsg)
        {
            InitializeComponent();
            _msgType = msgType;
            _errCnt = errCnt;
            _baseForm = baseForm;
            _IsYSQD = IsYSQD;
            _XsdMsg = XsdMsg;
            // Built after InitializeComponent because the labels it receives are null until then;
            // it gets each row's caption label followed by its five value labels.
            qbCheckFomrHelper = new QingBiaoCheckFormHelper(QBJMSNOLbl, QBJMSNOLblText1, QBJMSNOLblText2, QBJMSNOLblText3, QBJMSNOLblText4, QBJMSNOLblText5, QBMACLbl, QBMACLblText1, QBMACLblText2, QBMACLblText3, QBMACLblText4, QBMACLblText5);
        }
        /// <summary>
        /// Load事件：打开检查结果弹窗
        /// </summary>
        private void QingBiaoChecked_Load(object sender, EventArgs e)
        {
            //加载界面

            if (_msgType == 1)
            {
                QBCheckedPic.Image = TalmeLia.QingBiao.Control.Properties.Resources.success;
                QBCheckedMsg.ForeColor = Color.FromArgb(61, 146, 245);
                QBCheckedMsg.Text = "标段检查通过！";
                GetDZBSTZInfo();
            }
            else if (_msgType == 2)
            {
                QBCheckedPic.Image = TalmeLia.QingBiao.Control.Properties.Resources.warn;
                QBCheckedMsg.ForeColor = Color.FromArgb(240, 47, 102);
                // For example, _errCnt 3 gives "检查结果：3个警告".
                QBCheckedMsg.Text = "检查结果：" + _errCnt + "个警告";
                GetDZBSTZInfo();
            }

        }
        /// <summary>
        /// 执行查询电子标书投标文件信息
        /// </summary>
        private void GetDZBSTZInfo()
        {
            qbCheckFomrHelper.BindDZBSTZInfo();

        }
        /// <summary>
        /// 检查详情按钮
        /// </summary>
        private void SearchDetailBtnPBox_MouseClick(object sender, MouseEventArgs e)
        {
            // Only the left button acts, as in the other click handlers.
            if (e.Button == MouseButtons.Left)
            {
                QingBiaoResult qbRes = new QingBiaoResult(Alvorio.QB.QingBiaoCommon.MyEnum.FromPage.QingBiaoCheck, _baseForm, _IsYSQD, _XsdMsg, 1);
                // Modal with _baseForm as owner, so this dialog waits until the result window
                // closes.
                qbRes.ShowDialog(_baseForm);
            }

        }

        private void lblClose_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                //关闭前部分静态变量初始化
                Alvorio.QB.QingBiaoModel.GlobalQingBiao.InitQB();
                this.Close();
            }
        }
        /// <summary>
        /// 打开检查详情
        /// </summary>
        private void QBCheckedDetail_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Same call as the detail button except for the final argument, 2 instead of 1.
                QingBiaoResult qbRes = new QingBiaoResult(Alvorio.QB.QingBiaoCommon.MyEnum.FromPage.QingBiaoCheck, _baseForm, _IsYSQD, _XsdMsg, 2);
                qbRes.ShowDialog(_baseForm);
            }
        }

        private void QBCheckedCopy_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // The message form's text and second argument depend on whether CopyDZBSTZInfo
                // reports success.
                if (qbCheckFomrHelper.CopyDZBSTZInfo())
                {
                    var msgform = new MessageForm("复制投标文件信息成功！", 1);
                    msgform.ShowDialog();
                }
                else
                {
                    var msgform = new MessageForm("复制投标文件信息失败，请重试！", 2);
                    msgform.ShowDialog();
                }
            }

        }


    }
}
