/*
 * Exposes a push-notification API whose channel setup, URI handler and error handler all do
 * nothing, and whose device name is a fixed string.
 */
using System;

namespace WindowsPhonePush
{
    public class PushHandle
    {
        private static void ErrorEvent(PushErrorEventArgs args)
        {
        }

        /// <summary>
        /// Starts out pointing at the empty static handler, so invoking it before reassignment has
        /// no effect.
        /// </summary>
        public Action<string> ReceiveChannelUri = new Action<string>(ReceiveChannelURI);

        public Action<PushErrorEventArgs> PushErrorEvent = new Action<PushErrorEventArgs>(ErrorEvent);

        // 获取设备型号
        public static string GetDeviceName
        {
            get
            {
                // Always returns this constant; no device is queried.
                return "Not Windows Phone!";
            }
        }

        public void InitPushChannel(string channelName)
        {
        }

        public static void ReceiveChannelURI(string uri)
        {
        }
    }

    /// <summary>
    /// Error details in the shape that PushErrorEvent receives; these are plain public fields with
    /// no checks.
    /// </summary>
    public class PushErrorEventArgs
    {
        public string ChannelErrorType;
        public string Message;
        public int ErrorCode;
        public int ErrorAdditionalData;
    }
}
