/*
 * Presents the EMAIL entries of a vCardTool as typed EmailAddress objects while keeping the
 * owner's item list in step. The constructor takes a snapshot of the existing EMAIL items. After
 * that, Add, Remove and Clear change the owner's Items and the local list together, so the two
 * stay aligned only while EMAIL items are changed through this collection.
 */
using System.Collections.Generic;

namespace AndoridSyncGuide
{
	/// <summary>
	/// Email集合类
	/// </summary>
	public class EmailAddressCollection: System.Collections.IEnumerable
	{
		private vCardTool m_pOwner;
		private System.Collections.Generic.List<EmailAddress> m_pCollection;

		/// <summary>
		/// 创建Email集合类
		/// </summary>
		/// <param name="owner">vCardTool对象</param>
		internal EmailAddressCollection( vCardTool owner )
		{
			m_pOwner = owner;
			m_pCollection = new System.Collections.Generic.List<EmailAddress>();
			// Wrappers are built in the order the owner returns its EMAIL items.
			foreach(Item it in owner.Items.Get("EMAIL"))
			{
				m_pCollection.Add(AndoridSyncGuide.EmailAddress.Parse(it));
			}
		}

		/// <summary>
		/// 添加Email
		/// </summary>
		/// <param name="type">类型</param>
		/// <param name="email">邮箱</param>
		/// <returns>返回EmailAddress对象</returns>
		public EmailAddress Add( EmailAddressType_enum type, string email )
		{
			// The item is created in the owner first and then wrapped, so the returned address is
			// already part of the card.
			Item it = m_pOwner.Items.Add("EMAIL",EmailAddress.EmailTypeToString(type),email);
			EmailAddress emailAdd = new EmailAddress(it, type, email);
			m_pCollection.Add(emailAdd);
			return emailAdd;
		}

		/// <summary>
		/// 删除Email
		/// </summary>
		/// <param name="item">EmailAddress对象</param>
		public void Remove( EmailAddress item )
		{
			// The underlying item is found through the Item the wrapper holds. An address not in
			// this collection leaves the local list unchanged.
			m_pOwner.Items.Remove(item.Item);
			m_pCollection.Remove(item);
		}

		/// <summary>
		/// 清除所有Email
		/// </summary>
		public void Clear()
		{
			// Every tracked item is removed from the owner before the local list is emptied. EMAIL
			// items added to the owner by other means remain.
			foreach(EmailAddress emailAdd in m_pCollection)
			{
				m_pOwner.Items.Remove(emailAdd.Item);
			}
			m_pCollection.Clear();
		}
		#region System.Collections.IEnumerable 成员
		/// <summary>
		/// IEnumerable成员
		/// </summary>
		/// <returns>IEnumerator对象</returns>
		public System.Collections.IEnumerator GetEnumerator()
		{
			return m_pCollection.GetEnumerator();
		}
		#endregion

		/// <summary>
		/// 下标集合数目
		/// </summary>
		public int Count
		{
			get{ return m_pCollection.Count; }
		}
		/// <summary>
		/// 获取指定索引的Email
		/// </summary>
		public EmailAddress this[int index]
		{
			get{ return m_pCollection[index]; }
		}
	}
}
