/*
 * Holds the inputs for one QBPrepare run so it can be started through a parameterless call, with
 * the outcome read back afterwards. The constructor only stores the paths, area code, project type
 * and UI controls. Calculate runs ThreadMain and keeps its return value in result, so a caller
 * that cannot take a return value, such as a thread start, still gets the outcome.
 */
using System.Windows.Forms;
using Alvorio.QB.QingBiaoHelper;
using TalmeLia.QingBiao.Control.App;
using Alvorio.QB.QingBiaoCommon;
using DSkin.Forms;
using DSkin.Controls;

namespace TalmeLia.QingBiao.Control.Common
{
    public class MyThread
    {
        DSkinForm _showForm;
        DSkinForm _processForm;
        DSkinForm _baseForm;
        DSkinProgressBar _bar;
        DSkinLabel _msgLb;
        DSkinLabel _percentLb;
        string _kzjFilePath;
        string _tbFilePath;
        string _zbFilePath;
        string _projectType;
        string _areaCode;

        /// <summary>
        /// False until Calculate finishes, then holds the value the helper returned.
        /// </summary>
        public bool result;

        public MyThread(
            string tbFilePath,
            string zbFilePath,
            string areaCode,
            DSkinForm showForm,
            DSkinForm processForm,
             DSkinForm baseForm,
            DSkinProgressBar bar,
            DSkinLabel msgLb,
            DSkinLabel percentLb,
            string kzjFilePath,
            string projectType = "1")
        {
            this._showForm = showForm;
            this._processForm = processForm;
            this._baseForm = baseForm;

            this._bar = bar;
            this._msgLb = msgLb;
            this._percentLb = percentLb;
            this._kzjFilePath = kzjFilePath;
            this._tbFilePath = tbFilePath;
            this._zbFilePath = zbFilePath;
            this._areaCode = areaCode;
            this._projectType = projectType;
        }

        public void Calculate()
        {
            result = ThreadMain();
        }

        public bool ThreadMain()
        {
            // The helper takes the paths in zb, tb, kzj order, which differs from the
            // constructor's tb, zb order. It also receives the progress bar and both labels to
            // update.
            bool b = QingBiaoCommonHelper.QBPrepare(this._zbFilePath, this._tbFilePath, this._kzjFilePath, this._areaCode, _showForm, this._bar, this._msgLb, this._percentLb, _projectType);

            return b;
        }


    }
}
