/*
 * Downloads one URL using resumable, multi-threaded HTTP range requests. Start runs Connection on
 * a background thread, which reads the length and file name and writes a .cfg file listing 256 KB
 * blocks as start,end,flag lines. Connection also preallocates a .tfg file of that length and
 * shares the pending blocks out among ThreadCount DownloadBlock threads. Each thread writes its
 * ranges into the shared .tfg stream, flags finished blocks in the .cfg, and reports progress and
 * speed. The last thread to finish renames the .tfg to the real name and deletes the .cfg; every
 * notification goes to both the events and registered IDownload listeners, on worker threads.
 */
using System;
using System.Threading;
using System.IO;
using System.Net;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public delegate void HJLaunchHandler();
public delegate void HJReadyHandler();
public delegate void FoundTargetHandler();
public delegate void MissTargetHandler();
public delegate void StringResetOneHandler();
public delegate void HJB2OneStepHandler();
public delegate void HJB2TwoStepHandler();
public delegate void HJB2ThreeStepHandler();
public delegate void HJB2FourStepHandler();
public delegate void HJB2FiveStepHandler();
public delegate void HJB4ReturnHandler();

/// <summary>
/// Listener alternative to the events; each method is called right after the matching event
/// delegate, on the thread that raised it.
/// </summary>
public interface IDownload
{
	void OnConnected(Download download);
	void OnProgress(Download download);
	void OnSpeed(Download download);
	void OnFinished(Download download);
	void OnException(Download download, Exception e);
}

public class Download {
	
	public delegate void ConnectedEventHandler(Download sender, string filename, string contentType);
	public delegate void ProgressEventHandler(Download sender);
	public delegate void FinishedEventHandler(Download sender);
	public delegate void ExceptionEventHandler(Download sender, Exception e);
	public delegate void SpeedHandler(Download sender);
	
	//事件成员变量
	private ExceptionEventHandler _exception;
	private ConnectedEventHandler _connected;
	private ProgressEventHandler _progress;
	private FinishedEventHandler _finished;
	private SpeedHandler _speed;
	
	private List<IDownload> downloadHandlers;
	
	//下载的成员变量
	private Thread thConnection;
	/// <summary>
	/// One slot per download thread; OnFinished clears a thread's slot when that thread ends, and
	/// the array itself is the lock for that check.
	/// </summary>
	private Thread[] thDownloads;
	
	/// <summary>
	/// Guards FinishedLength and FinishedRate, which every download thread updates.
	/// </summary>
	private object lockFinishedLength=new object();
	
	private Stream fileStream;
	
	private string directoryName;
	
	/// <summary>
	/// Set in Connection to the target file name plus .cfg; UpdateConfigFile also locks on this
	/// string.
	/// </summary>
	private string configFile = string.Empty;
	
	/// <summary>
	/// Becomes true only after the temp file has been renamed and all listeners notified.
	/// </summary>
	public bool finish=false;
	
	//线程ID
	private int tid;
	
	/// <summary>
	/// 256 KB; each config line and each range request covers at most one block of this size.
	/// </summary>
	private int blockSize=1024*256;
	
	/// <summary>
	/// 速度数据集合
	/// </summary>
	private Dictionary<string, int> speedDic = new Dictionary<string, int>();
	
	public Download(string url)
	{
		this.Url=url;
		this.ThreadCount=1;	//默认下载线程为1
		downloadHandlers = new List<IDownload>();
	}
	
	//属性成员变量
	public bool isStarted { get; set; }
	public int ThreadCount { get; set; }
	public string Url { get; set; }
	public string Filename { get; set; }
	public string Name { get; set; }
	public long ContentLength { get; private set; }
	public long FinishedLength { get; private set; }
	public int FinishedRate { get; private set; }
	public string SpeedStr { get; private set; }
	/// <summary>
	/// Creates the folder on assignment. Connection joins this value and the file name with no
	/// separator, so the value must end with one.
	/// </summary>
	public string DirectoryName
	{
		get { return directoryName; }
		set 
		{
			if (!Directory.Exists(value))
			{
				Directory.CreateDirectory(value);
			}
			directoryName = value;
		}
	}
	public object ProgressBar { get; set; }
	public object Control { get; set; }
	public event ConnectedEventHandler Connected  //下载连接建立的事件
	{
		add { _connected += value; }
		remove { _connected -= value; }
	}
	public event ProgressEventHandler Progress
	{
		add { _progress +=value; }
		remove { _progress -= value; }
	}
	public event FinishedEventHandler Finished
	{
		add { _finished += value; }
		remove { _finished -= value; }
	}
	public event ExceptionEventHandler Exception
	{
		add { _exception += value; }
		remove { _exception -= value; }
	}
	public event SpeedHandler Speed
	{
		add { _speed += value; }
		remove { _speed -= value; }
	}
	
	//方法成员变量
	protected void OnConnected(string filename,string contentType)
	{
		if (_connected != null)
		{
			_connected(this, filename, contentType);
		}
		
		foreach(IDownload down in downloadHandlers)
		{
			down.OnConnected(this);
		}
	}
	
	/// <summary>
	/// Reports progress only when the whole-number percent changes. For example, with ContentLength
	/// 1,000,000, a FinishedLength of 505,000 gives 50, and later calls stay silent until it
	/// reaches 510,000.
	/// </summary>
	protected void OnProgress()
	{
		lock (lockFinishedLength)
		{
			int rate = (int)(FinishedLength * 100 / ContentLength);
			if (rate != FinishedRate)
			{
				FinishedRate = rate;
			}
			else
			{
				// 下载进度没有增加，返回主函数
				return; 
			}
		}
		
		if (_progress != null)
		{
			// Locking on the delegate makes progress handlers run one thread at a time.
			lock (_progress)
			{
				_progress(this);
			}
		}
		
		foreach(IDownload down in downloadHandlers)
		{
			down.OnProgress(this);
		}
		
	}
	
	/// <summary>
	/// Each download thread calls this when its share is done; only a thread that finds no other
	/// live thread finalizes the file.
	/// </summary>
	protected void OnFinished()
	{
		bool isFinished = true;
		lock (thDownloads)
		{
			// Clears the caller's own slot so the scan below counts only threads that are still
			// running.
			thDownloads[Array.IndexOf(thDownloads, Thread.CurrentThread)] = null;
			foreach (Thread th in thDownloads)
			{
				if (null == th) continue;
				if (th.ThreadState == ThreadState.Stopped) continue;
				if (th == Thread.CurrentThread) continue;
				isFinished = false;
				break;
			}
		}
		
		if (isFinished)
		{
			try
			{
				fileStream.Close();
				if (File.Exists(Filename))
				{
					// File.Move fails when the destination exists, so an existing file is replaced
					// instead.
					File.Replace(Filename + ".tfg", Filename, null);
				}
				else
				{
					File.Move(Filename + ".tfg", Filename);
				}
				//下载完成，删除配置文件 
				if (File.Exists(configFile))
				{
					File.Delete(configFile); 
				}
				
				
				if (_finished != null)
				{
					_finished(this);
				}
				
				foreach(IDownload down in downloadHandlers)
				{
					down.OnFinished(this);
				}
				
				finish=true;
				
			}
			catch(Exception e)
			{
				UnityEngine.Debug.LogError(e);
				OnException(e);
			}
		}
		
	}
	
	/// <summary>
	/// Stops the other download threads first, so no more writes or callbacks follow the error
	/// report.
	/// </summary>
	protected void OnException(Exception e)
	{
		Abort();
		if (_exception != null)
		{
			_exception(this, e);
		}
		
		foreach(IDownload down in downloadHandlers)
		{
			down.OnException(this, e);
		}
		
	}
	/// <summary>
	/// Sums the latest per-thread rates; for example, threads at 300 and 200 KB/s give "500KB/s".
	/// </summary>
	protected void OnSpeed()
	{
		int speed = 0;
		lock (speedDic)
		{
			foreach (string key in this.speedDic.Keys)
			{
				speed += this.speedDic[key];
			}
		}
		this.SpeedStr = speed.ToString("f0") + "KB/s";
		if (this._speed != null)
		{
			lock (_speed)
			{
				this._speed(this);
			}
		}
		
		foreach(IDownload down in downloadHandlers)
		{
			down.OnSpeed(this);
		}
	}
	
	/// <summary>
	/// Does nothing while a connection thread exists, so repeated calls start only one download.
	/// </summary>
	public void Start()
	{
		if (null == thConnection)
		{
			thConnection = new Thread(new ThreadStart(Connection));  //线程初始化
			thConnection.Start();   //线程开始工作
			isStarted = true;
		}
	}
	
	/// <summary>
	/// Leaves thConnection set, so a later Start does nothing; restart clears it and starts again.
	/// </summary>
	public void Stop()
	{
		if (null != thConnection)
		{
			thConnection.Abort();
			thConnection.Join();
		}
		Abort();
		if (null != fileStream)
		{
			fileStream.Dispose();
		}
		isStarted = false;
	}
	
	/// <summary>
	/// Resumes instead of starting over: the .cfg file survives, so blocks already flagged 1 are
	/// skipped.
	/// </summary>
	public void restart()
	{
		UnityEngine.Debug.LogError("restart");
		if (null != thConnection)
		{
			thConnection.Abort();
			thConnection.Join();
		}
		Abort();
		if (null != fileStream)
		{
			fileStream.Dispose();
		}
		
		isStarted = false;
		thConnection = null;
		Start();
	}
	
	/// <summary>
	/// Aborts and waits for every download thread except the caller, which may be the thread that
	/// is reporting an error.
	/// </summary>
	private void Abort()
	{
		if(null != thDownloads)
		{
			lock(thDownloads)
			{
				foreach(Thread th in thDownloads)
				{
					if (null != th && th != Thread.CurrentThread)
					{
						th.Abort();
						th.Join();
					}
				}
			}
		}
	}
	
	private void Connection()
	{
		try
		{
			HttpWebRequest hwrC = (HttpWebRequest)WebRequest.Create(Url);
			hwrC.Timeout = 5000;
			hwrC.Method = "GET"; 
			HttpWebResponse hwrsC = (HttpWebResponse)hwrC.GetResponse();
			
			ContentLength = hwrsC.ContentLength; //得到请求的文件长度
			string filename = GetFilename(hwrsC.GetResponseHeader("Content-Disposition")); //根据返回的响应报头得到文件的名称
			
			//触发连接完成事件
			OnConnected(filename, hwrsC.ContentType); 
			// This first request is used only for the length and headers; the body is fetched
			// later in ranges.
			hwrsC.Close();
			hwrC.Abort();
			
			if(this.ContentLength==0)
			{
				OnFinished();
				return;
			}
			
			// 判断线程数量
			if (ThreadCount < 1 || ThreadCount > 100)
			{
				throw new Exception("无效的线程数量");
			}
			
			//如果之前指定的文件夹不存在，则创建该文件夹
			if (!Directory.Exists(directoryName)) 
			{
				Directory.CreateDirectory(directoryName);
			}
			
			// 开始下载和文件切分 
			this.Filename = this.directoryName + filename;  
			this.configFile = this.Filename + ".cfg";  
			
			//创建配置文件
			if (!File.Exists(configFile))
			{
				// A missing .cfg means a fresh download, so the block list is written and a
				// zero-filled .tfg of full length is created so threads can write at any offset.
				// An existing .cfg resumes into the existing .tfg.
				WriteConfigFile();
				
				byte[] emptyBytes=new byte[ContentLength];
				FileStream  fileStreamTemp = new FileStream(this.Filename + ".tfg", FileMode.Create, FileAccess.Write);
				fileStreamTemp.Write(emptyBytes,0,emptyBytes.Length);
				fileStreamTemp.Dispose();
				fileStreamTemp.Close();
			}
			
			//建立下载链表
			ArrayList downloadList = new ArrayList();
			int CompleteSize = 0;
			// Each line is start,end,flag. Splitting on CR and LF leaves empty entries, which the
			// length checks skip. Lines with flag 0 are pending and lines with flag 1 are done.
			string[] download = ReadConfigFile().Split(new char[] { '\r', '\n' });
			for (int i = 0; i < download.Length; i++)
			{
				if (download[i].Trim().Length != 0 && download[i].Substring(download[i].Length - 1) == "0")
				{
					downloadList.Add(download[i].Trim());
				}
				else if (download[i].Trim().Length != 0 && download[i].Substring(download[i].Length - 1) == "1")
				{
					CompleteSize++;
				}
			}
			// Each done block counts as a full blockSize, including a shorter last block.
			FinishedLength = CompleteSize * this.blockSize;
			
			
			// One stream is shared by all threads, and writes are serialized by locking it.
			fileStream = new FileStream(Filename + ".tfg", FileMode.Open, FileAccess.Write);
			
			//线程初始化
			thDownloads = new Thread[ThreadCount];
			int block =downloadList.Count;
			
			//普通没有切块的下载处理
			int subSection = block / ThreadCount;
			int lastSubSection = subSection + (block % ThreadCount);
			for (int i = 0; i < thDownloads.Length; i++)
			{
				int startPos = i * subSection;
				int endPos = startPos + ((i == ThreadCount - 1) ? lastSubSection : subSection);
				
				thDownloads[i] = new Thread(new ParameterizedThreadStart(DownloadBlock));
				// Thread names are the keys for the per-thread speed entries.
				thDownloads[i].Name = "T" + i;
				thDownloads[i].Start(new object[] { startPos, endPos , downloadList});
			}
		}
		catch (Exception e)
		{
			// An abort caused by Stop or restart is not reported as an error.
			if (!(e is ThreadAbortException)) 
			{
				OnException(e);
			}
		}
	}
	
	/// <summary>
	/// Receives {start index, end index, pending list} and downloads list entries from start up to
	/// end-1. It then calls OnFinished, even when its range is empty.
	/// </summary>
	private void DownloadBlock(object range)
	{
		tid++;
		int start = Convert.ToInt32((range as object[])[0]), end = Convert.ToInt32((range as object[])[1]);
		ArrayList downloadList=(range as object[])[2] as ArrayList;
		
		HttpWebRequest hwrD = null;
		HttpWebResponse hwrsD = null;
		Stream streamReaderD = null;
		
		for (; start<end; start++)
		{
			string[] downloadData = downloadList[start].ToString().Split(new char[] { ',' });
			int blockstart = int.Parse(downloadData[0]), blockend = int.Parse(downloadData[1]);
			
			try
			{
				hwrD = (HttpWebRequest)WebRequest.Create(Url);
				// AddRange takes inclusive bounds, which match the start,end pairs in the config.
				hwrD.AddRange(blockstart, blockend);
				hwrsD = (HttpWebResponse)hwrD.GetResponse();
				streamReaderD = hwrsD.GetResponseStream();
				byte[] btArray = new byte[1024 * 10]; //10KB缓冲
				int contentSize = 0;
				
				//计算速度时用到的临时数据
				DateTime speedStart = DateTime.Now;
				TimeSpan ts;
				int downSizeTemp = contentSize;
				
				do
				{
					// 计算下载速度,0.1秒计算一次
					try
					{
						ts = (DateTime.Now - speedStart);
						// Takes a speed sample every 0.1 s: bytes since the last sample divided by
						// elapsed seconds times 1024. For example, 51,200 bytes in 0.1 s gives 500
						// KB/s.
						if (ts.TotalSeconds >= 0.1)
						{
							speedStart = DateTime.Now;
							double t = ts.TotalSeconds;
							double result = downSizeTemp / (t * 1024);
							SetSpeed(Thread.CurrentThread.Name, (int)result);
							downSizeTemp = 0;
						}
						
						contentSize = streamReaderD.Read(btArray, 0, btArray.Length);
						lock(lockFinishedLength)
						{
							FinishedLength += contentSize;
						}
						
						lock(fileStream)
						{
							// Seeking inside the lock matters because other threads move the
							// shared stream's position between writes.
							fileStream.Seek(blockstart, SeekOrigin.Begin);
							fileStream.Write(btArray, 0, contentSize);
						}
						 
						// blockend is the last byte of the range, so the block is flagged done
						// once a write reaches past it. For 0,262143 that happens when
						// blockstart+contentSize reaches 262144.
						if (blockstart + contentSize > blockend) UpdateConfigFile(downloadList[start].ToString());
						
						downSizeTemp += contentSize;
						blockstart += contentSize;
						
						OnProgress();
						OnSpeed();
					}
					catch(Exception e)
					{
						UnityEngine.Debug.LogError("DownloadBlockERR:"+e);
						throw;
					}
				} while (contentSize > 0);
				// Ending at or before blockend means the server sent less than the range, and this
				// is reported as an error.
				if (blockstart <= blockend)
				{
					throw new IOException("连接在块结束前断开");
				}
				
				hwrsD.Close();
			}
			catch (Exception e)
			{
				// After an error report the thread returns without calling OnFinished. An abort is
				// not reported, and the runtime rethrows ThreadAbortException after this handler
				// anyway.
				if (!(e is ThreadAbortException || e.InnerException is ThreadAbortException)) //忽略取消下载导致的错误
				{
					OnException(e);
					return;
				}
			}
			finally
			{
				if (null != streamReaderD)
				{
					streamReaderD.Close();
				}
				if (null != hwrsD)
				{
					hwrsD.Close();
				}
			}
		}
		
		OnFinished();
	}
	
	/// <summary>
	/// Takes the text after "filename=" if present, otherwise the last URL segment, then strips
	/// quotes, semicolons and any directory part. For example, attachment; filename="a.zip" yields
	/// a.zip.
	/// </summary>
	private string GetFilename(string contentDisposition)
	{
		string str = string.Empty;
		if (contentDisposition.IndexOf("filename=") != -1)
		{
			str = contentDisposition.Substring(contentDisposition.IndexOf("filename=") + 9); // "filename=".Length
		}
		else
		{
			str = Url.Substring(Url.LastIndexOf("/") + 1);  //得到文件的名称
		}
		
		//处理特殊字符
		str = str.Replace("\"", string.Empty);
		str = str.Replace(";", string.Empty);
		str = Path.GetFileName(str);
		return str;
	}
	
	private void WriteConfigFile() 
	{
		StreamWriter sw = new StreamWriter(configFile);
		
		
		int filelength=(int)ContentLength;
		
		
		
		if(filelength<blockSize) 
		{
			sw.WriteLine(0 + "," + (filelength - 1)+ ",0");
		}
		else
		{
			int num = (filelength / blockSize);
			if (filelength % blockSize > 0) 
			{
				num++;
			}
			for(int i = 0; i < num; i++) 
			{
				if(i == num - 1) 
				{
					sw.WriteLine(i * blockSize + "," + (filelength - 1)+ ",0");
				}
				else
				{
					sw.WriteLine((i * blockSize)+","+((i + 1)*blockSize - 1)+",0");
				}
			}
		}
		
		
		sw.Dispose();
		sw.Close();
	}
	
	public string ReadConfigFile()
	{
		string str;
		using(StreamReader sr = new StreamReader(configFile))
		{
			str = sr.ReadToEnd().Trim();  //从txt文件的当前位置读取到尾部的所有字符
		}
		return str;
	}
	
	/// <summary>
	/// Flags one block as done by turning its "start,end,0" text into "start,end,1" and rewriting
	/// the whole file. The lock keeps threads from overwriting each other's updates.
	/// </summary>
	public void UpdateConfigFile(string str)
	{
		lock(configFile)
		{
			string config = null;
			using (StreamReader sr = new StreamReader(configFile))
			{
				config = sr.ReadToEnd().Trim();
				string[] curr = str.Split(',');
				config = config.Replace(curr[0] + "," + curr[1] + ",0", curr[0] + "," + curr[1] + ",1");
			}
			using (StreamWriter sw = new StreamWriter(configFile, false, System.Text.Encoding.Default))
			{
				sw.WriteLine(config);
			}
		}
	}
	
	/// <summary>
	/// Keeps only the newest reading for each thread, adding an entry the first time a thread
	/// reports.
	/// </summary>
	private void SetSpeed(string threadName, int speed)
	{
		lock (speedDic)
		{
			if (speedDic.ContainsKey(threadName))
			{
				speedDic[threadName] = speed;
			}
			else
			{
				speedDic.Add(threadName, speed);
			}
		}
	}
	
	public void RegisterEventHandler(IDownload eventHandler)
	{
		downloadHandlers.Add(eventHandler);
	}
	
	public bool UnregisterEventHandler(IDownload eventHandler)
	{
		return downloadHandlers.Remove(eventHandler);
	}
}
