// Stand-in for the host program's CaldaVan.CommonUtil: only the members the driver calls.
using System;

namespace CaldaVan.CommonUtil
{
	public class LogMessageArgs : EventArgs
	{
		public LogMessageArgs(string message)
		{
			Message = message;
		}

		public string Message { get; private set; }
	}

	/// <summary>
	/// Hands every line written to the handler given; with no handler the line is dropped.
	/// </summary>
	public class LoggerBase
	{
		private readonly EventHandler<LogMessageArgs> _handler;

		public LoggerBase(EventHandler<LogMessageArgs> handler, string name, bool append)
		{
			_handler = handler;
		}

		public void Write(string message)
		{
			if (_handler != null)
				_handler(this, new LogMessageArgs(message));
		}
	}

	public class ProgressArgs : EventArgs
	{
		public ProgressArgs(int percent, string text)
		{
			Percent = percent;
			Text = text;
		}

		public int Percent { get; private set; }
		public string Text { get; private set; }
	}

	public class ProductInfo
	{
		private static readonly ProductInfo _current = new ProductInfo();

		public static ProductInfo Current { get { return _current; } }

		/// <summary>
		/// The host's own folder, where its Drivers folder lies.
		/// </summary>
		public string InstallPath { get { return AppDomain.CurrentDomain.BaseDirectory; } }
	}
}
