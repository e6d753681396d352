/*
 * Holds one contact photo: the image, its photo id and person id, and a State value. It also keeps
 * the PeopleInfo passed to the constructor as its owner. All values are plain get/set properties
 * with no checks.
 */
using System.Drawing;
namespace AndoridSyncGuide
{
	/// <summary>
	/// 手机联系人照片信息
	/// </summary>
	public class Photo
	{
		private State state;
		private Image data;
		private int photoId;
		private int personId;
		private PeopleInfo _people;
				
		/// <param name="people">拥有这个Photo对象的PeopleInfo对象</param>
		public Photo(PeopleInfo people)
		{
			this._people = people;
		}
		public int PersonId
		{
			get { return personId; }
			set { personId = value; }
		}
		/// <summary>
		/// 照片数据
		/// </summary>
		public Image Data
		{
			get { return data; }
			set { data = value; }
		}
		public State State
		{
			get { return state; }
			set { state = value; }
		}
		public int PhotoId
		{
			get { return photoId; }
			set { photoId = value; }
		}
	}
}
