using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Management;
using System.Diagnostics;
using System.Net.Sockets;
using NorvoBex.TBFile;


namespace NorvoBex
{
    /// <summary>
    /// Common base for every certificate vendor plug-in. Callers hold a CABase reference and never
    /// the concrete vendor class, so every abstract member below must be implemented by each
    /// vendor, even where it has nothing to do. Only logging, the progress callback and a few
    /// settings are implemented here.
    /// </summary>
    public  abstract  partial class CABase
    {
        /// <summary>
        /// 定义日志级别
        /// </summary>
        public enum LogLevel
        {
            /// <summary>
            /// The members take their implicit values in declaration order: Info=0, Warn=1,
            /// Debug=2, Error=3. Debug sits between Warn and Error, so comparing levels numerically
            /// does not give a severity order. Adding or reordering members shifts these values for
            /// any code that stores or compares them as integers.
            /// </summary>
            Info,
            Warn,
            Debug,
            Error,
            // The drivers' other names for these levels.
            INFO = Info,
            Warning = Warn,
            DEBUG = Debug,
            ERROR = Error,
            error = Error,
            Fatal = Error,
            FATAL = Error,
            crit = Error,
            Fail = Error,
            Emergency = Error
        }

        // 定义日志状态事件
        public delegate void logDelegate(LogLevel loglevel, string info);
        /// <summary>
        /// When at least one handler is attached, WriteLog sends every message to the handlers
        /// only, and the default ComFunction.ShowLog output is bypassed.
        /// </summary>
        public event logDelegate LogInfo;
        /// <summary>
        /// Stored setting only; this class never reads it, so any effect comes from whoever
        /// consumes UseCustomLayOut.
        /// </summary>
        private bool bUseCustomLayOut = false;
        /// <summary>
        /// 是否使用自定义滚动条
        /// </summary>
        public bool UseCustomLayOut
        {
            get
            {
                // Returns false until a caller sets it.
                return bUseCustomLayOut;
            }
            set
            {
                // Takes effect immediately, with no validation or side effects.
                bUseCustomLayOut = value;
            }
        }
        /// <summary>
        /// 兼容IE
        /// </summary>
        private bool _IsIEBrowser = true;
        /// <summary>
        /// 是否是IE浏览器
        /// </summary>
        public bool IsIEBrowser
        {
            // Starts as true, from both the field initialiser and the constructor.
            get { return _IsIEBrowser; }
            // Plain setter; nothing in this class reacts to a change.
            set { _IsIEBrowser = value; }
        }

        /// <summary>
        /// The constructor sets this to -1, so -1 is the value before any caller assigns one.
        /// </summary>
        private int _IWebCA;
        public int IWebCA
        {
            // Returns -1 until assigned.
            get { return _IWebCA; }
            // Accepts any int with no range check.
            set { _IWebCA = value; }
        }
        /// <summary>
        /// 记录日志信息的方法,只记录Info等级
        /// </summary>
        public void ShowLog(string p)
        {
 
            // Always logs at Info level. Use WriteLog directly when another level is needed.
            WriteLog(LogLevel.Info, p);

        }
        /// <summary>
        /// 记录日志方法
        /// </summary>
        /// <param name="loglevel">日志级别</param>
        /// <param name="info">日志信息</param>
        public void WriteLog(LogLevel loglevel, string info)
        {
            // With no subscribers the message still goes to the default ComFunction.ShowLog
            // output, so logging never silently disappears.
            if (LogInfo != null)
            {
                // Handlers run synchronously on the caller's thread. A handler that throws
                // propagates the exception to whoever called WriteLog.
                LogInfo(loglevel, info);
            }
            else
            {
                // Fallback output used only while LogInfo has no subscribers.
                ComFunction.ShowLog(loglevel, info);
            }
  
        }

        /// <summary>
        /// Starts as null and is never created here. Code that reads ExtInfo must handle null until
        /// a caller assigns a dictionary.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, string> dicExt = null;
        public System.Collections.Generic.Dictionary<string, string> ExtInfo
        {
            // May return null.
            get { return dicExt; }
            // Stores the caller's dictionary reference as it is, so later changes the caller makes
            // to that dictionary are visible through ExtInfo.
            set { dicExt = value; }
        }


        /// <summary>
        /// Protected, so only vendor subclasses can construct an instance.
        /// </summary>
        protected CABase()
        {
            // Sets the same default as the field initialiser, so a subclass starts with
            // IsIEBrowser true.
            this.IsIEBrowser = true;

            // -1 is the starting value of IWebCA for every instance, before any caller assigns a
            // real value.
            this.IWebCA = -1;
        }

        /// <summary>
        /// 返回web页上使用js的库类型(iE，Java小程序，Java打包程序，三段式)
        /// </summary>
        /// <returns></returns>

        public abstract StringBuilder EpClientJS();
        /// <summary>
        /// 用在MIS上的，不显示控件(符合IE要求的)
        /// </summary>
        /// <returns></returns>
        public abstract StringBuilder EpClientObj();


        /// <summary>
        /// 过渡性的函数,用于测试Mis上使用js的方法
        /// </summary>
        /// <returns></returns>

        public abstract StringBuilder EpClientJS4JS();

        /// <summary>
        /// 返回供web引用的控件名称（IE）
        /// </summary>
        /// <returns></returns>

        public abstract string EpClientAxdName();
        /// <summary>
        /// 返回电子证书的类型 也就获取的厂家(0卫士通,1:CEC1,5CEC兼容2代,2CNCA,3祥云,4:江苏CA,6:BJCA,7:山东CA,8:ES三段式,9:西安CA,10:淮安CA,11:北京数字证书，12广东CA)
        /// 0-卫士通；1-华表；2-安泰；3-宏网；4-江苏CA松下；5-金格版CFCA；6-金格版上海CA；7-金格版武汉CA；8-江苏CA上海CA（盾石）；9-兆雪捷；999999999-宏视野；9010-安徽CA直辖市数字证书
        /// 1050-威宁科；1053-佳安科；1070-福建顶点云科
        /// </summary>
        /// <returns></returns>

        public abstract string ZhengShuType();

        /// <summary>
        /// 返回客户端提示安装的表示
        /// </summary>
        /// <returns></returns>

        public abstract string[] GetProgID();


        /// <summary>
        /// 初始化CA控件的方法 (CA类型  0卫士通  1华表 2安泰 3宏网，4江苏CA松下，5金格版CFCA  6上海CA，7武汉CA,8江苏CA上海CA（盾石）,9兆雪捷)
        /// </summary>
        /// <param name="CAType"></param>
        /// <returns></returns>


        public abstract int CAInit(int CAType);


        /// <summary>
        /// 关闭控件
        /// </summary>
        public abstract void CAClose();

        /// <summary>
        /// 初始证书的方法 证书类型  0-个人或机构证书(根据机构证书的生成时间来判断证书是否合法, 证书的有效期，并检查证书的密码锁定状态)  
        ///                         1-机构证书(只获取证书信息, 不检查证书的有效期和校验证书密码锁定状态)  
        ///                         2-个人证书(只获取证书信息, 不检查证书的有效期和校验证书密码锁定状态)   
        ///                         3－加密证书(只获取证书信息, 不检查证书的有效期和校验证书密码锁定状态)  
        ///                         4－加密证书(加密证书或(签名与加密共用证书)-不检查签名与加密共用证书信息, 不检查失效期和校验证书密码锁定状态))
        /// 		    注:个机构证书和个人证书，检查证书状态时要区分申请证书类型和证书实际类型(如申请证书类型为机构，证书实际类型也是机构，而申请证书类型为机构，而证书实际类型为个人，这两种情况都必须通过检查。
        /// 		       但申请证书类型为个人，证书实际类型为机构这种情况，则必须提示用户错误)
        /// </summary>
        /// <param name="CertType"></param>
        /// <returns></returns>

        public abstract int CertInit(int CertType, string szSignCert, string szEncCert);


        /// <summary>
        /// 获取证书有效期
        /// </summary>
        /// <returns></returns>

        public abstract string GetCertValidDate();
        /// <summary>
        /// 获取证书中指定的DN项信息
        /// </summary>
        /// <param name="WhichDN">信息域名称</param>
        /// <returns></returns>

        public abstract string GetCertDN(string WhichDN);

        /// <summary>
        /// 获取颁发机构名称
        /// </summary>
        /// <returns></returns>

        public abstract string GetCertUnitName();

        /// <summary>
        /// 获取证书序列号
        /// </summary>
        /// <returns></returns>

        public abstract string GetCertSN();

        /// <summary>
        /// 获取证书内容(注：这个方法得到的证书可以用于防伪组件验证)
        /// </summary>
        /// <returns></returns>

        public abstract string GetCertConext();

        /// <summary>
        /// 获取证书内容(注：这个方法得到的证书可以用于上海CA验证的，和非防伪组件使用)
        /// </summary>
        /// <returns></returns>

        public abstract string GetCertEncrypt();

        /// <summary>
        /// 获取证书本身信息
        /// </summary>
        /// <returns></returns>

        public abstract string GetSignatureInfo(string license = "");


        /// <summary>
        /// 获取证书的SKID
        /// </summary>
        /// <returns></returns>

        public abstract string GetCertSKID();

        /// <summary>
        /// 获取本机的MAC(卫士通，华表，宏网等所提供的返回值)
        /// </summary>
        /// <returns></returns>

        public abstract string GetMACAddr();
        /// <summary>
        /// 获取硬盘号信息(这种方式可以屏蔽掉切换硬盘选择设备的问题)
        /// </summary>
        /// <returns></returns>

        public abstract string GetHardDiskID();
        /// <summary>
        /// 获取CPU信息(这种方法hp有些机器是没有的，读不到，返回空)
        /// </summary>
        /// <returns></returns>

        public abstract string GetCPUID();
        /// <summary>
        /// 获取当前机器标识，指纹。
        /// 返回string类型。
        /// </summary>
        /// <returns></returns>
         
        public abstract string GetCurrentMachineKey();

        /// <summary>
        /// 获取当前机器标识（文件方式）
        /// </summary>
        /// <returns></returns>
        public abstract string GetCurrentMachineKeyExt();

        /// <summary>
        /// 获取主板序列号 
        /// </summary>
        /// <returns></returns>

        public abstract string GetMotherBoardSerialNumber();
        /// <summary>
        /// 获取Bios ID(华为所用)
        /// </summary>
        /// <returns></returns>

        public abstract string GetBiosID();

        /// <summary>
        /// 输入Pin码
        /// </summary>
        /// <returns></returns>

        public abstract string GetPin();

        /// <summary>
        /// 设置验证PIN码信息 (参数：pwd:PIN码或LockCode,pinFlag=1普通pin,=2锁pin)
        /// </summary>
        /// <param name="pwd"></param>
        /// <param name="pinflag"></param>
        public abstract void SetPin(string pwd, string pinflag);


        /// <summary>
        /// 生成数字签名(参数  string  strData原文   short nDigest(1md5,2sha1,3md5+sha1，7数据的Hash值(SHA1)) )(卫士通用)
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="nDigest"></param>
        /// <returns></returns>

        public abstract string SignData(string strData, short nDigest);



        /// <summary>
        /// 验证数字签名(原文，证书，签名值，哈希算法类型 1md5,2sha1)(卫士通用)
        /// </summary>
        /// <returns></returns>
        /// <param name="strOrgData"></param><param name="strCer"></param><param name="StrDs"></param><param name="nDigest"></param><param name="strAddress"></param><param name="intPort"></param><param name="intSerVerify">1:本地验证证书(不判断是否在证书吊销列表中),2本地验证证书(本地判断是否在证书吊销列表中),3联机验证(调网上的吊销列表),4联机验证（联机判断在不在吊销列表中）,5联机验证(调CA的验证服务端的接口，CA的CRL暂未开放)</param>

        public abstract string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify);

        /// <summary>
        /// 服务端验证ds格式s的签名
        /// </summary>
        /// <param name="OrgDate"></param>
        /// <param name="Cer"></param>
        /// <param name="Ds"></param>
        /// <returns></returns>
        public abstract string DataVerifyOnServer(string OrgDate, string Cer, string Ds);

        /// <summary>
        /// 对文件进行数字签名
        /// </summary>
        /// <param name="strFileName">原始文件路径</param>
        /// <param name="nDigest">数字签名算法.0= 先做MD5 Hash再做SHA1 Hash;1= MD5 Hash; 2= SHA1 Hash;3= MD5 Hash与SHA1 Hash的并联数；7= 数据的Hash值(SHA1)</param>
        /// <returns></returns>
        public abstract string SignFile(string strFileName, AlvorioCAType.EpCreateTBFileHashMode nDigest); 
        /// <summary>
        /// 验证数字签名(原文，证书，签名值，哈希算法类型 1md5,2sha1)(卫士通用)
        /// </summary>
        /// <returns></returns>
        /// <param name="strFileName"></param>
        /// <param name="strCer"></param>
        /// <param name="StrDs"></param>
        /// <param name="nDigest"></param>
        /// <param name="strAddress"></param>
        /// <param name="intPort"></param>
        /// <param name="intSerVerify"></param>

        public abstract string FileVerify(string strFileName, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify);

        /// <summary>
        /// 处理投标文件请求
        /// </summary>
        /// <param name="request"></param>

        public abstract ResultMessage ProcessTBFileRequest(TBFileCAContext request);

        /// <summary>
        /// 判断证书是否过期
        /// </summary>
        /// <returns></returns>
        public abstract bool IsCheckOverdue();

        /// <summary>
        /// 验证密码是否正确
        /// </summary>
        /// <param name="StrPwd"></param>
        /// <returns></returns>
        public abstract int CheckUserPin(string StrPwd);
        /// <summary>
        /// 获取设备号 
        /// </summary>
        /// <returns>1为msca; 2为华表; 11金格上海新版</returns>


        public abstract int GetCerType();
        /// <summary>
        /// 获取设备号(不加判断)
        /// </summary>
        /// <returns></returns>
        public abstract string GetDeviceNum();
        /// <summary>
        /// 加3208的方式
        /// </summary>
        /// <param name="licence"></param>
        /// <returns></returns>
        public abstract string GetDeviceNumWithLic(string licence);
        /// <summary>
        /// 获取设备厂商
        /// </summary>
        /// <returns></returns>
        public abstract string GetDevCompany();

        /// <summary>
        /// 类型是否提示客户证书问题(针对华表特有)
        /// </summary>
        /// <returns></returns>
        public abstract bool NeedRootCheck();

        /// <summary>
        /// 获取数字证书的类型
        /// </summary>
        /// <returns></returns>
        [Obsolete("即将删除，请联系CA")]
        public abstract string GetCertType(byte[] bysCert);
        /// <summary>
        /// 检查是否锁定
        /// </summary>
        /// <returns> 
        /// （0为未锁定；1为被锁定）
        /// </returns>
        public abstract int CheckPinLevel();
        /// <summary>
        /// 是否静默安装(即客户端不需要点重启),卫士通，华表，金格点右键升级时会有这个问题
        /// </summary>
        /// <returns></returns>
        public abstract bool IsSilentInstall();

        /// <summary>
        /// 获取证书的全部证书项   无用的功能 请勿引用
        /// </summary>
        /// <returns></returns>
        public abstract string GetCertSubject();

        /// <summary>
        /// 是否监测证书序列号
        /// </summary>
        /// <returns></returns>
        public abstract bool IsNeedCheckGetCertSN();

        /// <summary>
        /// 是否监测加密证书
        /// </summary>
        /// <returns></returns>
        public abstract bool IsNeedCheckCertEncrypt();

        /// <summary>
        /// 窗口安全修补,提示
        /// </summary>
        /// <param name="repairType">提示类型，由控件制定修复方式。  1为未进入监控列表，2为ActiveX is marked safe for scripted和ActiveX is marked safe for initializing和ActiveX is marked safe for untrusted data都需要修补</param>
        /// <returns></returns>
        public abstract int Repair4D2(int repairType);

        /// <summary>
        /// 获取单位机构代码。(江苏CA用到卫士通满足)
        /// </summary>
        /// <returns></returns>

        public abstract string GetUnitOrgNum();

        /// <summary>
        /// 依次存放每个明文文件加密密钥的加密结果的多个加密结果共能要使用的分隔符，同原文文件路径分隔符
        /// </summary>
        /// <returns></returns>
        public abstract string GetSeparatorC();

        /// <summary>
        /// 依次加密文件时，加密文件路径共能要使用的分隔符,与原文文件路径分隔符.
        /// </summary>
        /// <returns></returns>
        public abstract string GetSeparator();


        /// <summary>
        /// 生成商务标加密文件
        /// </summary>
        /// <param name="dicParam">生成商务标加密文件方法请参考.doc文件中相关说明</param>
        /// <returns></returns>
        public abstract ResultMessage CreateTBFile(Dictionary<string, string> dicParam);

        /// <summary>
        /// 生成资格标
        /// </summary>
        /// <param name="dicParam"></param>
        /// <returns></returns>
        public abstract ResultMessage CreateZBFile(Dictionary<string, string> dicParam);

        /// <summary>
        /// 在启用父子类之前
        /// </summary>
        /// <param name="strOrgFilePaths">以“|”分隔的多个文件路径</param>
        /// <param name="OrgFileCount">文件数量</param>
        /// <param name="strTBFilePath">生成投标文件的路径</param>
        /// <param name="strZBDLCertPath">主板代理企业证书路径（只上传商务标不上传资格标时使用）</param>
        /// <param name="strTRBCertsPath">投标人证书路径</param>
        /// <param name="strZBBCertPath">多个招标办证书全文，以“|”分隔</param>
        /// <param name="ZBBCertsCount">招标办证书数量</param>
        /// <param name="intCryptType">加密类型 0:表示SM2加密算法 1:表示3DES加密算法 2:表示SM4加密算法 3:表示AES加密算法</param>
        /// <returns>供委托部门文件解密的的密钥（加密形式）</returns>
        public abstract string CreateLastTBFileExt(string strOrgFilePaths, int OrgFileCount, string strTBFilePath, string strZBDLCertPath, string strTRBCertsPath, string strZBBCertPath, int ZBBCertsCount, int intCryptType, int nDigest, string TBFileGuid, string FileGLGuid, string strBiaoDuanNo, string strBiaoDuanName, string strVersion,string strSoftVersion);


        /// <summary>
        /// Single-file overload. The overloads that take an int file count after the source path
        /// are the multi-file variants; their parameter docs say a count above 1 produces a
        /// TBE-format file. Unlike CreateLastTBFileExt, this takes one certificate path and a short
        /// digest code.
        /// </summary>
        public abstract string CreateLastTBFile(string strOrgFilePath, string strTBFilePath, string strCertPath, int intCryptType, short nDigest, string TBFileGuid, string FileGLGuid, string strBiaoDuanNo, string strBiaoDuanName, string strVersion, string strSoftVersion, string strSoftVersionHash);

        /// <summary>
        /// 生成加密文件--同时添加安商提供的版本信息(优炫)
        /// </summary>
        /// <param name="strOrgFilePath">原始文件路径</param>
        /// <param name="strTBFilePath">生成的加密文件路径</param>
        /// <param name="strCertPath">签名证书路径</param>
        /// <param name="intCryptType">是否加密，加密类型 0:表示SM2加密算法 1:3DES加密算法 2:SM4加密算法 3:AES加密算法 </param>
        /// <param name="nDigest">数字签名算法，0= 先做MD5 Hash再做SHA1 Hash; 1= MD5 Hash;2= SHA1 Hash;3= MD5 Hash与SHA1 Hash的并联数；7= 数据的Hash值(SHA1)</param>
        /// <param name="TBFileGuid">投标文件指纹（32位随机字符）</param>
        /// <param name="FileGLGuid">投标关联指纹（32位随机字符）</param>
        /// <param name="strBiaoDuanNo">标段编号</param>
        /// <param name="strBiaoDuanName">标段名称</param>
        /// <returns>供委托部门文件解密的的密钥（加密形式）</returns>
        /// <param name="strVersion"></param>
        /// <param name="strSoftVersion"></param>
        public abstract string CreateLastTBFileJSZX(string strOrgFilePath, string strTBFilePath, string strCertPath, string strZXCertPath, int intCryptType, short nDigest, string TBFileGuid, string FileGLGuid, string strBiaoDuanNo, string strBiaoDuanName, string strVersion, string strSoftVersion, string strSoftVersionHash);

        /// <summary>
        /// 生成加密文件--同时添加安商提供的版本信息(江苏证书管理服务中心)
        /// </summary>
        /// <param name="strOrgFilePath">原始文件路径</param>
        /// <param name="strTBFilePath">生成的加密文件路径</param>
        /// <param name="strCertPath">签名证书路径</param>
        /// <param name="intCryptType">是否加密，加密类型 0:表示SM2加密算法 1:3DES加密算法 2:SM4加密算法 3:AES加密算法 </param>
        /// <param name="nDigest">数字签名算法，0= 先做MD5 Hash再做SHA1 Hash; 1= MD5 Hash;2= SHA1 Hash;3= MD5 Hash与SHA1 Hash的并联数；7= 数据的Hash值(SHA1)</param>
        /// <param name="TBFileGuid">投标文件指纹（32位随机字符）</param>
        /// <param name="FileGLGuid">投标关联指纹（32位随机字符）</param>
        /// <param name="strBiaoDuanNo">标段编号</param>
        /// <param name="strBiaoDuanName">标段名称</param>
        /// <returns>供委托部门文件解密的的密钥（加密形式）</returns>
        /// <param name="strVersion"></param>
        /// <param name="strSoftVersion"></param>
        public abstract string CreateLastTBFileZJS(string strOrgFilePath, string strTBFilePath, string strCertPath, string strZJSCertPath, int intCryptType, short nDigest, string TBFileGuid, string FileGLGuid, string strBiaoDuanNo, string strBiaoDuanName, string strVersion, string strSoftVersion, string strSoftVersionHash);

        /// <summary>
        /// 生成加密文件--同时添加安商提供的版本信息(江苏证书管理服务中心)
        /// </summary>
        /// <param name="strOrgFilePath">原始文件路径</param>
        /// <param name="strTBFilePath">生成的加密文件路径</param>
        /// <param name="strCertPath">签名证书路径</param>
        /// <param name="intCryptType">是否加密，加密类型 0:表示SM2加密算法 1:3DES加密算法 2:SM4加密算法 3:AES加密算法 </param>
        /// <param name="nDigest">数字签名算法，0= 先做MD5 Hash再做SHA1 Hash; 1= MD5 Hash;2= SHA1 Hash;3= MD5 Hash与SHA1 Hash的并联数；7= 数据的Hash值(SHA1)</param>
        /// <param name="TBFileGuid">投标文件指纹（32位随机字符）</param>
        /// <param name="FileGLGuid">投标关联指纹（32位随机字符）</param>
        /// <param name="strBiaoDuanNo">标段编号</param>
        /// <param name="strBiaoDuanName">标段名称</param>
        /// <returns>供委托部门文件解密的的密钥（加密形式）</returns>
        /// <param name="strVersion"></param>
        /// <param name="strSoftVersion"></param>
        /// <param name="OrgFileCountstring"></param>
        public abstract string CreateLastTBFileZJS(string strOrgFilePath, int OrgFileCountstring, string strTBFilePath, string strCertPath, string strZJSCertPath, int intCryptType, short nDigest, string TBFileGuid, string FileGLGuid, string strBiaoDuanNo, string strBiaoDuanName, string strVersion, string strSoftVersion, string strSoftVersionHash);
        
        /// <summary>
        ///  生成加密文件--同时添加安商提供的版本信息(江苏证书管理服务中心)
        /// </summary>
        /// <param name="strOrgFilePath">原始文件路径</param>
        /// <param name="OrgFileCountstring">【多文件使用】文件数量，默认是1，大于1是生成TBE格式文件</param>
        /// <param name="strTBFilePath">生成的加密文件路径</param>
        /// <param name="strCertPath">签名证书路径</param>
        /// <param name="intCryptType">是否加密外与strOrgFilePath同数量的加密类型的集合，分隔符"|"。 0:表示SM2加密算法 1:3DES加密算法 2:SM4加密算法 3:AES加密算法 </param>
        /// <param name="nDigest">数字签名算法，0= 先做MD5 Hash再做SHA1 Hash; 1= MD5 Hash;2= SHA1 Hash;3= MD5 Hash与SHA1 Hash的并联数；7= 数据的Hash值(SHA1)</param>
        /// <param name="TBFileGuid">投标文件指纹（32位随机字符）</param>
        /// <param name="FileGLGuid">投标关联指纹（32位随机字符）</param>
        /// <param name="strBiaoDuanNo">标段编号</param>
        /// <param name="strBiaoDuanName">标段名称</param>
        /// <returns>供委托部门文件解密的的密钥（加密形式）</returns>
        /// <param name="strVersion"></param>
        /// <param name="strSoftVersion"></param>
        public abstract string CreateLastTBFile(string strOrgFilePath, int OrgFileCountstring, string strTBFilePath, string strCertPath, int intCryptType, short nDigest, string TBFileGuid, string FileGLGuid, string strBiaoDuanNo, string strBiaoDuanName, string strVersion, string strSoftVersion, string strSoftVersionHash);
        
        /// <summary>
        /// 生成加密文件--同时添加安商提供的版本信息(上海金格多点)
        /// </summary>
        /// <param name="strOrgFilePath">原始文件路径</param>
        /// <param name="strTBFilePath">生成的加密文件路径</param>
        /// <param name="strCertPath">签名证书路径</param>
        /// <param name="intCryptType">加密类型 0:表示SM2加密算法 1:3DES加密算法 2:SM4加密算法 3:AES加密算法</param>
        /// <param name="nDigest">数字签名算法，0= 先做MD5 Hash再做SHA1 Hash; 1= MD5 Hash;2= SHA1 Hash;3= MD5 Hash与SHA1 Hash的并联数；7= 数据的Hash值(SHA1)</param>
        /// <param name="TBFileGuid">投标文件指纹（32位随机字符）</param>
        /// <param name="FileGLGuid">投标关联指纹（32位随机字符）</param>
        /// <param name="strBiaoDuanNo">标段编号</param>
        /// <param name="strBiaoDuanName">标段名称</param>
        /// <param name="strVersion"></param>
        /// <param name="strSoftVersion"></param>
        /// <returns></returns>
        public abstract string CreateLastTBFileMore(string strOrgFilePath, string strTBFilePath, string strCertPath, int intCryptType, short nDigest, string TBFileGuid, string FileGLGuid, string strBiaoDuanNo, string strBiaoDuanName, string strVersion, string strSoftVersion, string strSoftVersionHash, string strPMName);

        /// <summary>
        /// 生成加密文件--专用接口
        /// </summary>
        /// <param name="strOrgFilePath">原始文件路径</param>
        /// <param name="strTBFilePath">生成的加密文件路径</param>
        /// <param name="strCertPath">签名证书路径</param>
        /// <param name="intCryptType">加密类型 0:表示SM2加密算法 1:3DES加密算法 2:SM4加密算法 3:AES加密算法</param>
        /// <param name="nDigest">数字签名算法，0= 先做MD5 Hash再做SHA1 Hash; 1= MD5 Hash;2= SHA1 Hash;3= MD5 Hash与SHA1 Hash的并联数；7= 数据的Hash值(SHA1)</param>
        /// <param name="TBFileGuid">投标文件指纹（32位随机字符）</param>
        /// <param name="FileGLGuid">投标关联指纹（32位随机字符）</param>
        /// <param name="strBiaoDuanNo">标段编号</param>
        /// <param name="strBiaoDuanName">标段名称</param>
        /// <param name="strVersion"></param>
        /// <param name="strSoftVersion"></param>
        /// <returns></returns>
        public abstract string CreateLastTBFile_NJSL(string strOrgFilePath, string strTBFilePath, string strCertPath, int intCryptType, short nDigest, string TBFileGuid, string FileGLGuid, string strBiaoDuanNo, string strBiaoDuanName, string strVersion, string strSoftVersion, string strFileType, string strPMName);


        /// <summary>
        /// 生成加密文件--第二个算法必须是SM2的
        /// </summary>
        /// <param name="strOrgFilePath">原始文件路径</param>
        /// <param name="strTBFilePath">生成的加密文件路径</param>
        /// <param name="strCertPath">签名证书路径</param>
        /// <param name="intCryptType">加密类型 0:表示SM2加密算法 1:3DES加密算法 2:SM4加密算法 3:AES加密算法</param>
        /// <param name="nDigest">数字签名算法，0= 先做MD5 Hash再做SHA1 Hash; 1= MD5 Hash;2= SHA1 Hash;3= MD5 Hash与SHA1 Hash的并联数；7= 数据的Hash值(SHA1)</param>
        /// <param name="TBFileGuid">投标文件指纹（32位随机字符）</param>
        /// <param name="FileGLGuid">投标关联指纹（32位随机字符）</param>
        /// <param name="strBiaoDuanNo">标段编号</param>
        /// <param name="strBiaoDuanName">标段名称</param>
        /// <returns>供委托部门文件解密的的密钥（加密形式）</returns>
        public abstract string CreateLastTBFile_SM2(string strOrgFilePath, string strTBFilePath, string strCertPath, int intCryptType, short nDigest, string TBFileGuid, string FileGLGuid, string strBiaoDuanNo, string strBiaoDuanName, string strVersion, string strSoftVersion, string strSoftVersionHash);

        /// <summary>
        /// 生成加密文件--第二个算法必须是SM2的
        /// </summary>
        /// <param name="strOrgFilePath">原始文件路径</param>
        /// <param name="OrgFileCountstring">【多文件使用】文件数量，默认是1，大于1是生成TBE格式文件</param>
        /// <param name="strTBFilePath">生成的加密文件路径</param>
        /// <param name="strCertPath">签名证书路径</param>
        /// <param name="intCryptType">是否加密外与strOrgFilePath同数量的加密类型的集合，分隔符"|"。 0:表示SM2加密算法 1:3DES加密算法 2:SM4加密算法 3:AES加密算法</param>
        /// <param name="nDigest">数字签名算法，0= 先做MD5 Hash再做SHA1 Hash; 1= MD5 Hash;2= SHA1 Hash;3= MD5 Hash与SHA1 Hash的并联数；7= 数据的Hash值(SHA1)</param>
        /// <param name="TBFileGuid">投标文件指纹（32位随机字符）</param>
        /// <param name="FileGLGuid">投标关联指纹（32位随机字符）</param>
        /// <param name="strBiaoDuanNo">标段编号</param>
        /// <param name="strBiaoDuanName">标段名称</param>
        /// <returns>供委托部门文件解密的的密钥（加密形式）</returns>
        /// <param name="strVersion"></param>
        /// <param name="strSoftVersion"></param>
        public abstract string CreateLastTBFile_SM2(string strOrgFilePath, int OrgFileCountstring, string strTBFilePath, string strCertPath, int intCryptType, short nDigest, string TBFileGuid, string FileGLGuid, string strBiaoDuanNo, string strBiaoDuanName, string strVersion, string strSoftVersion, string strSoftVersionHash);

        /// <summary>
        /// Shares its signature with CreateLastTBFile_SM2 and CreateLastTBFile_3DES, so callers
        /// tell these entry points apart only by method name.
        /// </summary>
        public abstract string CreateLastTBFile_Old(string strOrgFilePath, string strTBFilePath, string strCertPath, int intCryptType, short nDigest, string TBFileGuid, string FileGLGuid, string strBiaoDuanNo, string strBiaoDuanName, string strVersion, string strSoftVersion, string strSoftVersionHash);


        /// <summary>
        /// 生成加密文件--第二个算法必须是3DES的
        /// </summary>
        /// <param name="strOrgFilePath">原始文件路径</param>
        /// <param name="strTBFilePath">生成的加密文件路径</param>
        /// <param name="strCertPath">签名证书路径</param>
        /// <param name="intCryptType">是否加密外与strOrgFilePath同数量的加密类型的集合，分隔符"|"。 0:表示SM2加密算法 1:3DES加密算法 2:SM4加密算法 3:AES加密算法</param>
        /// <param name="nDigest">数字签名算法，0= 先做MD5 Hash再做SHA1 Hash; 1= MD5 Hash;2= SHA1 Hash;3= MD5 Hash与SHA1 Hash的并联数；7= 数据的Hash值(SHA1)</param>
        /// <param name="TBFileGuid">投标文件指纹（32位随机字符）</param>
        /// <param name="FileGLGuid">投标关联指纹（32位随机字符）</param>
        /// <param name="strBiaoDuanNo">标段编号</param>
        /// <param name="strBiaoDuanName">标段名称</param>
        /// <returns>供委托部门文件解密的的密钥（加密形式）</returns>
        /// <param name="strVersion"></param>
        /// <param name="strSoftVersion"></param>
        public abstract string CreateLastTBFile_3DES(string strOrgFilePath, string strTBFilePath, string strCertPath, int intCryptType, short nDigest, string TBFileGuid, string FileGLGuid, string strBiaoDuanNo, string strBiaoDuanName, string strVersion, string strSoftVersion, string strSoftVersionHash);


        /// <summary>
        /// Multi-file form of CreateLastTBFile_3DES. OrgFileCountstring is the number of source
        /// files, following the same rule as the other overloads that take a file count.
        /// </summary>
        public abstract string CreateLastTBFile_3DES(string strOrgFilePath, int OrgFileCountstring, string strTBFilePath, string strCertPath, int intCryptType, short nDigest, string TBFileGuid, string FileGLGuid, string strBiaoDuanNo, string strBiaoDuanName, string strVersion, string strSoftVersion, string strSoftVersionHash);
        /// <summary>
        /// 生成加密文件--同时支持多个明文文件被加密，后面采购人使用GDDecEncFile解密.使用方式：点击菜单->投标文件分段加密
        /// </summary>
        /// <param name="strOrgFilePath">原始文件路径</param>
        /// <param name="strTBFilePath">生成的加密文件路径</param>
        /// <param name="strPwd">加密密码</param>
        /// <param name="strCertPath">签名证书路径</param>
        /// <param name="intCryptType">是否加密外与strOrgFilePath同数量的加密类型的集合，分隔符"|"。 0:表示SM2加密算法 1:3DES加密算法 2:SM4加密算法 3:AES加密算法</param>
        /// <param name="nDigest">数字签名算法，0= 先做MD5 Hash再做SHA1 Hash; 1= MD5 Hash;2= SHA1 Hash;3= MD5 Hash与SHA1 Hash的并联数；7= 数据的Hash值(SHA1)</param>
        /// <param name="TBFileGuid">投标文件指纹（32位随机字符）</param>
        /// <param name="FileGLGuid">投标关联指纹（32位随机字符）</param>
        /// <param name="strBiaoDuanNo">标段编号</param>
        /// <param name="strBiaoDuanName">标段名称</param>
        /// <returns></returns>
        /// <param name="strVersion"></param>
        /// <param name="strSoftVersion"></param>
        public abstract string CreateLastTBFile_HB(string strOrgFilePath, string strTBFilePath, string strPwd, string strCertPath, int intCryptType, short nDigest, string TBFileGuid, string FileGLGuid, string strBiaoDuanNo, string strBiaoDuanName, string strVersion, string strSoftVersion, string strSoftVersionHash);

        /// <summary>
        /// 生成加密文件--同时支持多个明文文件被加密，后面采购人使用GDDecEncFile解密.使用方式：点击菜单->投标文件分段加密
        /// </summary>
        /// <param name="strOrgFilePath">原始文件路径</param>
        /// <param name="OrgFileCountstring">【多文件使用】文件数量，默认是1，大于1是生成TBE格式文件</param>
        /// <param name="strTBFilePath">生成的加密文件路径</param>
        /// <param name="strPwd">加密密码</param>
        /// <param name="strCertPath">签名证书路径</param>
        /// <param name="intCryptType">是否加密外与strOrgFilePath同数量的加密类型的集合，分隔符"|"。 0:表示SM2加密算法 1:3DES加密算法 2:SM4加密算法 3:AES加密算法</param>
        /// <param name="nDigest">数字签名算法，0= 先做MD5 Hash再做SHA1 Hash; 1= MD5 Hash;2= SHA1 Hash;3= MD5 Hash与SHA1 Hash的并联数；7= 数据的Hash值(SHA1)</param>
        /// <param name="TBFileGuid">投标文件指纹（32位随机字符）</param>
        /// <param name="FileGLGuid">投标关联指纹（32位随机字符）</param>
        /// <param name="strBiaoDuanNo">标段编号</param>
        /// <param name="strBiaoDuanName">标段名称</param>
        /// <returns></returns>
        /// <param name="strVersion"></param>
        /// <param name="strSoftVersion"></param>
        public abstract string CreateLastTBFile_HB(string strOrgFilePath, int OrgFileCountstring, string strTBFilePath, string strPwd, string strCertPath, int intCryptType, short nDigest, string TBFileGuid, string FileGLGuid, string strBiaoDuanNo, string strBiaoDuanName, string strVersion, string strSoftVersion, string strSoftVersionHash);

        #region 解密部分的生成可执行文件部分(管理服务器上用到)
        /// <summary>
        /// Marked obsolete. The attribute text points callers to the DecryptFile overload that
        /// takes an EpCreateTBFileAlgorithm and a total file count. Because this is an abstract
        /// member, every vendor must still implement it until it is removed.
        /// </summary>
        [Obsolete("请产品组删除,DecryptFile(string strEncFile, string strSourceFile, string strSK, AlvorioCAType.EpCreateTBFileAlgorithm Algorithm, int iTechOrEconFlag, int iTotalFileCount)方法")]
        public abstract bool DecryptFile(string strEncName, string strSourceFile, string strSK, string strVerify);

        /// <summary>
        /// 解密加密文件
        /// </summary>
        /// <param name="strEncName">解密文件</param>
        /// <param name="strSourceFile">原始文件</param>
        /// <param name="strSK">加密密钥</param>
        /// <param name="strVerify">数字信封中摘要的值，生成数字信封时摘要的值，用来在其他地方校验生成信封的客户端软件</param>
        /// <param name="iTechOrEconFlag">加密种类 0:SM2加密算法 1:3DES加密算法 2:SM4加密算法 3:AES加密算法</param>
        /// <returns>true:成功，false:失败</returns>
        [Obsolete("请产品组删除,DecryptFile(string strEncFile, string strSourceFile, string strSK, AlvorioCAType.EpCreateTBFileAlgorithm Algorithm, int iTechOrEconFlag, int iTotalFileCount)方法")]
        internal abstract bool DecryptFile(string strEncName, string strSourceFile, string strSK, string strVerify, int iTechOrEconFlag);

        /// <summary>
        /// 解密加密文件
        /// </summary>
        /// <param name="strEncName">解密文件</param>
        /// <param name="strSourceFile">原始文件</param>
        /// <param name="strSK">加密密钥</param>
        /// <param name="Algorithm">生成的投标文件中所选的算法种类</param>
        /// <param name="iTechOrEconFlag">【多文件使用】文件数量，默认是1，大于1是生成TBE格式文件</param>
        /// <param name="strMajorVersion">MajorVersion前一位，数字类型</param>
        /// <param name="orgFileType">原始待加密文件类型，可以是文件，可以是内存流</param>
        /// <param name="iStartPos">解密起始位置</param>
        /// <returns>解密文件路径，可能是正确的，也可能返回格式为"0|{返回码}|{描述信息}"失败信息</returns>
        public abstract string DecryptFile(
            string strEncName,
            string strSourceFile,
            string strSK,
            AlvorioCAType.EpCreateTBFileAlgorithm Algorithm,
            int iTechOrEconFlag,
            int iTotalFileCount,
            string strMajorVersion = "3",
            AlvorioCAType.EpCreateTBFileOrgFileType orgFileType = AlvorioCAType.EpCreateTBFileOrgFileType.OrgFile,
            long iStartPos = 0
            );

        /// <summary>
        /// 分段解密加密文件
        /// </summary>
        /// <param name="strEncFiles">解密文件</param>
        /// <param name="strSourceFile">原始文件</param>
        /// <param name="strSKs">加密密钥</param>
        /// <param name="SrcFileCount">【多文件使用】文件的数量</param>
        /// <param name="strVerify">数字信封中摘要的值，生成数字信封时摘要的值，用来在其他地方校验生成信封的客户端软件</param>
        /// <returns>解密生成的原始文件的路径</returns>
        public abstract bool DecryptFileEx(string strEncFiles, string strSourceFile, string strSKs, int SrcFileCount, string strVerify);

        /// <summary>
        /// Paired with GetDecryptSK. This side takes a certificate path, while GetDecryptSK takes
        /// only the data, so the decrypting side has to get its key material elsewhere.
        /// </summary>
        public abstract string GetEncryptSK(string strData, string strCertPath);

        /// <summary>
        /// Counterpart of GetEncryptSK. It receives only the data string.
        /// </summary>
        public abstract string GetDecryptSK(string strData);

        /// <param name="Mac"></param>
        /// <param name="Pwd">签名</param>
        /// <returns>返回值是密文(签名后)用BASE64编码方法转成string返回</returns>
        public abstract string EncryptStr(string Mac, string Pwd);

        /// <summary>
        /// Overload of EncryptStr that lets the caller choose the text encoding. The two-argument
        /// form leaves the encoding to the vendor implementation, so output from the two forms may
        /// not match for non-ASCII input.
        /// </summary>
        public abstract string EncryptStr(string Mac, string Pwd, Encoding encoding);

        /// <summary>
        /// Returns a string and also receives a StringBuilder, so an implementation may report
        /// results through either one. Callers should read both.
        /// </summary>
        public abstract string DecryptEx(string MacCry, StringBuilder strOut);

        /// <summary>
        /// Vendor-specific check; the meaning of the returned flag is defined by each
        /// implementation.
        /// </summary>
        public abstract bool IsPersionalKey();

        /// <summary>
        /// Server-side decryption, grouped with the other members this region lists as used on the
        /// management server.
        /// </summary>
        public abstract string DecryptDataOnServer(string strData);
        #endregion
        #region 北京江苏接口相同的部分
        /// <summary>
        /// xml格式返回需要的CA信息
        /// </summary>
        /// <returns></returns>
        public abstract Dictionary<string, string> T_SignInfo();
        #endregion

        /// <summary>
        /// 查询打包客户端/CA库是否损坏
        /// </summary>
        /// <returns></returns>
        [Obsolete("不具备通用意义的，不要加了")]
        public abstract string CheckKey();
        /// <summary>
        /// 检查证书是否损坏(由于指纹识别不知道是哪个厂家证书，不通用，所以慎用）
        /// </summary>
        /// <returns></returns>
        [Obsolete("是否具备通用意义的，不要加了")]
        public abstract string CheckCert();

        /// <summary>
        /// 获取证书绑定主题中具体的特殊信息
        /// </summary>
        /// <returns></returns>
        [Obsolete("代码逻辑一塌糊涂，不允许继续用！")]
        public abstract string GetCertContent(string strBase64, AlvorioCAType.X509Struct type);

        /// <summary>
        /// 获取数字证书的类型
        /// </summary>
        /// <returns></returns>
        public abstract int CAType();

        /// <summary>
        /// 获取数字证书的类型
        /// </summary>
        /// <returns></returns>
        public abstract AlvorioCAType.EpCertType CertType();

        /// <summary>
        /// 检查是否是招标人证书，是否是指定的名称
        /// </summary>
        /// <param name="strZBRCerBase64">招标人证书</param>
        /// <returns></returns>
        [Obsolete("不要再用了，应该去用GetCertType")]
        public abstract bool CheckZBRCerType(string strZBRCerBase64);
        /// <summary>
        /// 同时添加安商提供的投标文件指纹功能
        /// </summary>
        /// <param name="strOrgFilePath"></param>
        /// <param name="strTBFilePath"></param>
        /// <param name="strCertPath"></param>
        /// <param name="nDigest"></param>
        /// <param name="TBFileGuid"></param>
        /// <param name="FileGLGuid"></param>
        /// <returns></returns>
        [Obsolete("即将删除，请联系CA")]
        public abstract string CreateLastTBFileNoEnCryt(string strOrgFilePath, string strTBFilePath, string strCertPath, short nDigest, string TBFileGuid, string FileGLGuid, string strBiaoDuanNo, string strBiaoDuanName, string strVersion, string FileType, string strSoftVersion);

        /// <summary>
        /// 获取证书颁发机构
        /// </summary>
        /// <returns></returns>
        public abstract string GetIssuer();

        /// <summary>
        /// 进度条显示值,需要的描述在里面
        /// </summary>
        /// <param name="stepName"></param>
        /// <param name="percent"></param>
        public delegate void ProcessHandle(string stepName, decimal percent);
        /// <summary>
        /// Static, so one callback is shared by every instance and every vendor in the process.
        /// Assigning with = replaces any handler already attached, while += adds to it.
        /// </summary>
        public static ProcessHandle importProcess;

        
        /// <summary>
        /// 更新进度条显示值
        /// </summary>
        /// <param name="stepName">操作步骤备注</param>
        /// <param name="percent">百分比</param>
        public static void UpdateProgressBar(string stepName, decimal percent)
        {
            // With no handler attached, progress updates are dropped without error. A handler runs
            // synchronously on the caller's thread, so a slow or throwing handler delays or fails
            // the operation that reported the progress.
            if (importProcess != null)
                importProcess(stepName, percent);
        }

        /// <summary>
        /// 证书续期/升级
        /// </summary>
        /// <returns></returns>
        public abstract string RenewalKey(int mode,string strJson);
    }
}
