/*
 * Builds one JSON message that describes a file to process and where its output goes, adds service
 * settings read from the shared BasicDB instance, and hands the message to the WebSocket
 * singleton. When EnableZZAfterSign is set, the callback address is TBContext's PDFBaseUrl plus
 * "/zzcallback"; otherwise the configured ZZ_CallBackRequestUrl is used.
 */
using System;

namespace TorveRex.Bizlogic.Common
{
    public class DraveTroServiceHelper
    {
        /// <summary>
        /// Every helper instance shares the one process-wide WebSocketManager.
        /// </summary>
        private WebSocketManager ws = WebSocketManager.GetInstance();

        public virtual void StartDraveTroService(string FilePath, string strNewFileName)
        {
            //构建中招消息体
            var zzBodyJson = new
            {
                code = "00",
                data = new
                {
                    body = new[] { new {
                           // For FilePath C:\d\t.pdf and strNewFileName E:\o\n.enc this yields
                           // fileName t.pdf, fileType pdf, outputDir E:\o and outputName n.
                           filePath = FilePath//技术标文件
                            , fileName = System.IO.Path.GetFileName(FilePath)//文件全称
                            , fileType = System.IO.Path.GetExtension(FilePath).Replace(".", "")//文件后缀，扩展名
                            , outputDir = System.IO.Path.GetDirectoryName(strNewFileName)//技术标加密文件存放文件夹
                            , outputName = System.IO.Path.GetFileNameWithoutExtension(strNewFileName)//文件名
                             } },
                    config = new
                    {
                        tradingSystemCode = @global.BasicDB.Instance.ZZ_TradingSystemCode
                        , serviceUrl = @global.BasicDB.Instance.ZZ_ServiceUrl
                        , clientId = @global.BasicDB.Instance.ZZ_ClientId
                        , clientSecret = @global.BasicDB.Instance.ZZ_ClientSecret
                        , signatureSecret = @global.BasicDB.Instance.ZZ_SignatureSecret
                    },
                    call = new
                    {
                        callBackRequestUrl = (@global.BasicDB.Instance.EnableZZAfterSign ? TBContext.Instance.PDFBaseUrl + "/zzcallback" : @global.BasicDB.Instance.ZZ_CallBackRequestUrl)
                    }
                }
            };
            // The returned Task is not awaited, so this method returns before connecting or
            // sending finishes and never sees their outcome.
            ws.SendMessageAsync(zzBodyJson);
        }

    }
}
