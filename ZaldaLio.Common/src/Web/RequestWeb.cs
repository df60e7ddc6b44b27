/*
 * Downloads a URL's response body into memory synchronously, built on the asynchronous
 * HttpWebRequest calls. The constructor starts BeginGetResponse and blocks on a ManualResetEvent.
 * OnResponse then starts reading, and ReadCallBack copies each chunk into a MemoryStream and
 * issues the next read until a zero-length read. TimeoutCallback aborts the request if no response
 * arrives within 60 seconds. A RequestState object carries the request, response, streams, buffer
 * and any error between these callbacks, and WebStream exposes the downloaded bytes once the
 * constructor returns.
 */
using System;
using System.Net;
using System.IO;
using System.Threading;

namespace ZaldaLio.Common.Web
{
    public class RequestWeb
    {
        public RequestWeb(string url)
        {
            // Created unsignalled before the request starts; a callback that finishes early leaves
            // it set, so the WaitOne below still returns.
            _ManualResetEvent = new ManualResetEvent(false);

            try
            {
                //初始化请求
                HttpWebRequest _HttpWebRequest = (HttpWebRequest)HttpWebRequest.Create(url);
                // This Timeout does not govern BeginGetResponse; the 60000 ms limit on this path
                // comes from the wait registered below.
                _HttpWebRequest.Timeout = 60000;

                RequestState _State = new RequestState();
                _State.webRequest = _HttpWebRequest;
                //异步Request请求
                IAsyncResult _AsyncRequestResult = _HttpWebRequest.BeginGetResponse(new AsyncCallback(OnResponse), _State);

                //RegisterWaitForSingleObject
                //Parameters
                // waitObject 待注册的WaitHandle
                // callBack WaitObject收到信号后调用的方法
                // state 一个放入回调方法的对象
                // millisecondsTimeOutInterval 超时间隔
                // return the registered wait handle
                ThreadPool.RegisterWaitForSingleObject(_AsyncRequestResult.AsyncWaitHandle, new WaitOrTimerCallback(TimeoutCallback), _HttpWebRequest, 60000, true);
                // Released by ReadCallBack at end of stream, by either exception handler, or by
                // TimeoutCallback.
                _ManualResetEvent.WaitOne();
                // On timeout or request failure webResponse was never set, so there is nothing to close.
                if (_State.webResponse != null)
                {
                    _State.webResponse.Close();     //关闭连接
                }
                // A failed request or read is thrown to the caller; a timeout leaves no response.
                if (_State.error != null || _State.webResponse == null)
                {
                    throw _State.error ?? new WebException("请求超时", WebExceptionStatus.Timeout);
                }
                // The MemoryStream is still positioned at its end here; WebStream rewinds it on
                // each access.
                _stream = _State.streamRequest; //拿到目标Stream
            }
            catch (Exception ex)
            {
                // Rethrows with the original stack trace, so the constructor's caller sees the
                // error unchanged.
                throw;
            }
        }

        /// <summary>
        /// 异步操作Stream
        /// </summary>
        /// <param name="iar"></param>
        private void ReadCallBack(IAsyncResult iar)
        {
            //定义状态
            try
            {
                RequestState _RequestState = (RequestState)iar.AsyncState;
                Stream _StreamResponse = _RequestState.streamResponse;

                //结束读取并获得读取的byte数
                Int32 _ReadByteNumber = _StreamResponse.EndRead(iar);
                // EndRead returns 0 only at end of stream. A positive count can be smaller than
                // the buffer, so exactly that many bytes are copied.
                if (_ReadByteNumber > 0)
                {
                    // The shared buffer is written out before the next BeginRead reuses it.
                    // Example: a 5000-byte body needs at least three reads (2048, 2048, 904) plus
                    // the final zero-length read.
                    _RequestState.streamRequest.Write(_RequestState.BufferRead, 0, _ReadByteNumber);
                    //循环读取,知道流被读光
                    _StreamResponse.BeginRead(_RequestState.BufferRead, 0, RequestState.DEFAULT_BUFFER_SIZE, new AsyncCallback(ReadCallBack), _RequestState);
                }
                else//没有请求到数据或响应结束
                {
                    // Only this branch signals a completed download; the response itself is closed
                    // by the constructor after it wakes.
                    _StreamResponse.Close();    //关闭流
                    //所有数据已读取
                    _ManualResetEvent.Set();
                }
            }
            catch (Exception we)
            {
                // Any exception in this callback releases the waiting constructor.
                ((RequestState)iar.AsyncState).error = we;
                _ManualResetEvent.Set();
            }
        }

        /// <summary>
        /// 异步回调方法
        /// </summary>
        /// <param name="iar"></param>
        private void OnResponse(IAsyncResult iar)
        {
            try
            {
                RequestState _RequestState = (RequestState)iar.AsyncState;
                HttpWebRequest _HttpWebRequest = _RequestState.webRequest;
                //获得响应
                _RequestState.webResponse = (HttpWebResponse)_HttpWebRequest.EndGetResponse(iar);

                //获取Stream
                Stream _ResponseStream = _RequestState.webResponse.GetResponseStream();
                _RequestState.streamResponse = _ResponseStream;


                //启动异步Read，ar为读取结果
                //参数
                //_RequestState.BufferRead字节数组作为数据写入的地方
                //0 缓存的字节偏移
                //DEFAULT_BUFFER_SIZE 缓存的最大长度
                //new AsyncCallback(ReadCallBack) 读取异步操作完成所调用的回调方法
                //_RequestState异步状态对象,向异步回调中传入状态以备取用
                IAsyncResult ar = _ResponseStream.BeginRead(_RequestState.BufferRead, 0, RequestState.DEFAULT_BUFFER_SIZE, new AsyncCallback(ReadCallBack), _RequestState);
            }
            catch (Exception we)
            {
                ((RequestState)iar.AsyncState).error = we;
                // A failed or aborted request, including one aborted by TimeoutCallback, lands
                // here, and the constructor throws whichever error is recorded.
                _ManualResetEvent.Set();
            }
        }

        private void TimeoutCallback(object state, bool timedOut)
        {

            // timedOut is false when the response arrived in time; nothing is aborted then, and
            // the read callbacks release the constructor instead.
            if (timedOut)
            {

                HttpWebRequest _HttpWebRequest = state as HttpWebRequest;

                if (_HttpWebRequest != null)
                {

                    // Aborting makes the pending EndGetResponse in OnResponse throw, which may
                    // record an error before the constructor inspects the state.
                    _HttpWebRequest.Abort();

                }
                // Wakes the constructor, which finds no response and throws a timeout WebException
                // unless an error was recorded first.
                _ManualResetEvent.Set();
            }
        }

        /// <summary>
        /// Per-request state passed as AsyncState to every callback and read by the constructor
        /// after it wakes.
        /// </summary>
        public class RequestState
        {
            public const Int32 DEFAULT_BUFFER_SIZE = 2048;
            public HttpWebRequest webRequest;
            public HttpWebResponse webResponse;
            public Stream streamResponse;
            public Stream streamRequest;
            public Exception error;
            public byte[] BufferRead;
            public RequestState()
            {
                // One buffer per request, reused by every read.
                BufferRead = new byte[DEFAULT_BUFFER_SIZE];
                // The body accumulates here, so the whole response is held in memory.
                streamRequest = new MemoryStream();
            }
        }
        public Stream WebStream
        {
            get
            {
                // Rewinds so each caller starts at the first byte. The same stream object is
                // returned every time, so all readers share one position.
                if (_stream.CanSeek)
                {
                    _stream.Seek(0, SeekOrigin.Begin);
                }
                return _stream;
            }
        }
        /// <summary>
        /// Shared by the constructor and the callbacks running on thread-pool threads; once set it
        /// stays set.
        /// </summary>
        public ManualResetEvent _ManualResetEvent;
        private Stream _stream;

    }


}
