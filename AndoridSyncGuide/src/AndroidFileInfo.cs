using System;

namespace AndoridSyncGuide
{
	/// <summary>
	/// 手机文件信息
	/// </summary>
	public class AndroidFileInfo
	{
		private bool isDir = false;
		private bool isLink = false;
		private string path = String.Empty;
		private string name = "";
		private string linkTo = "";
		private string permission = "";
		private string owner = "";
		private string group = "";
		private long size = 0;
		private DateTime date;


		/// <summary>
		/// 路径
		/// </summary>
		public string Path
		{
			get { return path; }
			set { path = value; }
		}

		/// <summary>
		/// 名称
		/// </summary>
		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		/// <summary>
		/// 是否目录
		/// </summary>
		public bool IsDir
		{
			get { return isDir; }
			set { isDir = value; }
		}

		/// <summary>
		/// 是否是链接
		/// </summary>
		public bool IsLink
		{
			get { return isLink; }
			set { isLink = value; }
		}

		/// <summary>
		/// 链接地址
		/// </summary>
		public string LinkTo
		{
			get { return linkTo; }
			set { linkTo = value; }
		}

		/// <summary>
		/// 权限
		/// </summary>
		public string Permission
		{
			get { return permission; }
			set { permission = value; }
		}

		/// <summary>
		/// 拥有者
		/// </summary>
		public string Owner
		{
			get { return owner; }
			set { owner = value; }
		}

		/// <summary>
		/// 组
		/// </summary>
		public string Group
		{
			get { return group; }
			set { group = value; }
		}

		/// <summary>
		/// 实际大小
		/// </summary>
		public long Size
		{
			get { return size; }
			set { size = value; }
		}

		/// <summary>
		/// 日期
		/// </summary>
		public DateTime Date
		{
			get { return date; }
			set { date = value; }
		}

		public override string ToString()
		{
			return Path;
		}
	}
}
