namespace AndoridSyncGuide
{
	/// <summary>
	/// 手机存储信息
	/// </summary>
	public class AndroidSpaceInfo
	{
		string mDirName = string.Empty;

		/// <summary>
		/// 存储路径
		/// </summary>
		public string DirName
		{
			get { return mDirName; }
			set { mDirName = value; }
		}

		/// <summary>
		/// Total, Used and Available are stored exactly as given; nothing here checks that Used
		/// plus Available equals Total.
		/// </summary>
		int mTotal;

		/// <summary>
		/// 全部大小
		/// </summary>
		public int Total
		{
			get { return mTotal; }
			set { mTotal = value; }
		}

		int mUsed;

		/// <summary>
		/// 使用大小
		/// </summary>
		public int Used
		{
			get { return mUsed; }
			set { mUsed = value; }
		}

		int mAvailable;

		/// <summary>
		/// 可用大小
		/// </summary>
		public int Available
		{
			get { return mAvailable; }
			set { mAvailable = value; }
		}

	}
}
