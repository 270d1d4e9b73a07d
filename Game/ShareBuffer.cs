/*
 * Keeps two first-in, first-out queues of byte arrays, one for packets to send and one for
 * received packets, behind a single static lock, so pushes and pops from different threads do not
 * interleave. SendList and ReceiveList apply one Operate to their queue. ReceiveMessage pops one
 * received packet, splits it with CastleProtocolParser and decodes each body as UTF-8.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

    class ShareBuffer
    {
        /// <summary>
        /// One lock covers both queues, so a send operation waits for a receive operation in
        /// progress, and the reverse.
        /// </summary>
        static object mLockData = new object();

        public static byte[] SendingPack = null;

        static LinkedList<byte[]> mStreamListSend = new LinkedList<byte[]>();
        static LinkedList<byte[]> mStreamLisReceive = new LinkedList<byte[]>();

        /// <summary>
        /// Selects what SendList and ReceiveList do: PushBack appends and returns the given array,
        /// PopFront removes and returns the head, and GetFirst and GetLast return an end without
        /// removing it; the three reads return null on an empty queue.
        /// </summary>
        public enum Operate
        {
            PushBack = 0,
            PopFront = 1,
            GetFirst = 2,
            GetLast = 3,
        }

        /// <summary>
        /// 接收消息
        /// </summary>
		public static  List<string> ReceiveMessage()
        {
			// A null result means the queue was empty or held a null entry pushed with PushBack;
			// either way no list is built.
			byte[]  recData = ReceiveList(Operate.PopFront, null);
			if (recData == null)
				return null;

			// One packet can hold several bodies, so one call may return many strings, or an empty
			// list when the packet holds no whole body.
			List<string> messages = new List<string>();
			List<byte[]> bodys = CastleProtocolParser.ParsePckStreamToMessageStream(recData);
			foreach (byte[] body in bodys)
			{
				messages.Add(Encoding.UTF8.GetString(body, 0, body.Length));
			}
			
			return messages;
		}

        public static byte[] SendList(Operate operate, byte[] data)
        {
            byte[] ret = null;
            lock (mLockData)
            {
                switch (operate)
                {
                    case Operate.GetFirst:
                        if (mStreamListSend.Count > 0)
                        {
                            LinkedListNode<byte[]> first = mStreamListSend.First;
                            ret = first.Value;
                        }
                        break;

                    case Operate.GetLast:
                        if (mStreamListSend.Count > 0)
                        {
                            LinkedListNode<byte[]> last = mStreamListSend.Last;
                            ret = last.Value;
                        }
                        break;

                    // PushBack does not check data, so a null array is queued like any other.
                    case Operate.PushBack:
                        ret = data;
                        mStreamListSend.AddLast(data);
                        break;

                    case Operate.PopFront:
                        if (mStreamListSend.Count > 0)
                        {
                            LinkedListNode<byte[]> first = mStreamListSend.First;
                            ret = first.Value;
                            mStreamListSend.RemoveFirst();
                        }
                        break;
                }
            }
            return ret;
        }

        public static byte[] ReceiveList(Operate operate, byte[] data)
        {
            byte[] ret = null;
            lock (mLockData)
            {
                switch (operate)
                {
                    case Operate.GetFirst:
                        if (mStreamLisReceive.Count > 0)
                        {
                            LinkedListNode<byte[]> first = mStreamLisReceive.First;
                            ret = first.Value;
                        }
                        break;

                    case Operate.GetLast:
                        if (mStreamLisReceive.Count > 0)
                        {
                            LinkedListNode<byte[]> last = mStreamLisReceive.Last;
                            ret = last.Value;
                        }
                        break;

                    case Operate.PushBack:
                        ret = data;
                        mStreamLisReceive.AddLast(data);
                        break;

                    case Operate.PopFront:
                        if (mStreamLisReceive.Count > 0)
                        {
                            LinkedListNode<byte[]> first = mStreamLisReceive.First;
                            ret = first.Value;
                            mStreamLisReceive.RemoveFirst();
                        }
                        break;
                }
            }
            return ret;
        }

    }
