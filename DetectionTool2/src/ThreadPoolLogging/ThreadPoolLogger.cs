/*
 * Runs a thread-pool producer that enqueues the integers 0 to 999 into a work queue, and turns
 * each item delivered through the queue's UserWork event into a text line in a shared list. After
 * Enter is pressed, the list is written to a log file, the queue's emptiness is printed and the
 * writer is closed.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Reflection.Emit;
using System.Text;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace ThreadPoolLogging
{
	internal class ThreadPoolLogger
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Run()
		{
			ThreadPoolLogger.ProducerState state = new ThreadPoolLogger.ProducerState();
			state.workQueue = new global::DetectionTool2.ThreadPoolUnits.WorkQueue<int>(1000);
			state.workQueue.UserWork += delegate(object s, global::DetectionTool2.ThreadPoolUnits.WorkQueue<int>.EnqueueEventArgs e)
			{
				StringBuilder record = new StringBuilder();
				record.Append(e.Item).Append(global::ResourceStrings.StringLookup.UDFpzHcC5w(6338)).Append(DateTime.Now.ToString(global::ResourceStrings.StringLookup.UDFpzHcC5w(6346)) + global::ResourceStrings.StringLookup.UDFpzHcC5w(6338)).Append(Thread.CurrentThread.ManagedThreadId);
				// List<T> is not thread-safe, so every access to it is made under a lock on the
				// list.
				lock (ThreadPoolLogger.logLines)
				{
					ThreadPoolLogger.logLines.Add(record.ToString());
				}
				// The 15 ms pause comes after the lock is released, so it does not hold up other
				// handlers writing to the list.
				Thread.Sleep(15);
			};
			ThreadPool.QueueUserWorkItem(new WaitCallback(state.ProduceItems));
			// Blocks until Enter; lines added after this point are never written, because the
			// writer is closed at the end.
			Console.ReadLine();
			lock (ThreadPoolLogger.logLines)
			{
				ThreadPoolLogger.logLines.ForEach(delegate(string str)
				{
					ThreadPoolLogger.logWriter.WriteLine(str);
				});
			}
			Console.WriteLine(state.workQueue.IsEmpty());
			ThreadPoolLogger.logWriter.Close();
		}

		static ThreadPoolLogger()
		{
			ThreadPoolLogger.logLines = new List<string>(1000);
			// FileMode.Append keeps the file's existing contents and adds new lines after them.
			ThreadPoolLogger.logWriter = new StreamWriter(new FileStream(global::ResourceStrings.StringLookup.UDFpzHcC5w(6352), FileMode.Append));
		}

		private static List<string> logLines;

		private static StreamWriter logWriter;

		private sealed class ProducerState
		{
			public global::DetectionTool2.ThreadPoolUnits.WorkQueue<int> workQueue;

			internal void ProduceItems(object o)
			{
				for (int i = 0; i < 1000; i++)
				{
					this.workQueue.EnqueueItem(i);
				}
			}
		}
	}
}
