/*
 * Holds one contact and turns its pending change state into SQL statement text for the people,
 * phones, contact_methods, organizations and groupmembership tables. The property setters record
 * the names of changed members in a list, but only while State is Modified or Added, so State must
 * be set before the edits it should track. GetSqlByState picks the delete, insert or update
 * builders from State, and the insert and update builders read that list and the edit lists of
 * each phone, contact method and organization item to choose which columns appear. The statements
 * are returned in the order they were added. ResetState clears the recorded edits and the child
 * states once they are no longer needed. The class also offers lookups of primary numbers,
 * addresses and companies, a legality check, and photo conversion helpers.
 */
using System;
using System.Collections.Generic;

using System.Drawing;
using System.Xml.Serialization;
using PriviZo.quaroVel;
using System.IO;

namespace AndoridSyncGuide
{
    /// <summary>
    /// 存储一条联系人的实体类。
    /// </summary>
    /// <remarks>
    /// 该类中包含联系人的详细信息和联系人状态等信息。
    /// 
    /// 可以通过该类实在创建联系人记录的数据库增删改sql。
    /// </remarks>
	public class PeopleInfo
	{
        /// <summary>
        /// 联系人照片。
        /// </summary>
		private Photo photo;
        /// <summary>
        /// 联系人组Id。
        /// </summary>
        private int groupId;
        /// <summary>
        /// 默认联系人组Id。
        /// </summary>
        private int allGroupId;
        /// <summary>
        /// 旧联系人组Id。
        /// </summary>
        private int oldGroupId;
        /// <summary>
        /// State chooses which builder GetSqlByState runs, and it decides whether setters record
        /// their member names in editMemberList.
        /// </summary>
        private State _state;//联系人状态，未修改，修改，添加，删除。
        private string _notes;//联系人附注。
        private string _personName = String.Empty;//联系人姓名。
        /// <summary>
        /// Stays -1 after the parameterless constructor until a caller assigns PersonId; it is
        /// written into every statement's person or _id value.
        /// </summary>
        private int _personId;//联系人Id。
        private Phones _phones;//联系人的电话号码集合。
        private bool isStarred;//是否为星标联系人。
        /// <summary>
        /// Primary key of this contact's groupmembership row; BuildGroupmembershipUpdateSql uses it
        /// in its where clause when it moves the contact to another group.
        /// </summary>
        private int groupMemId;
        private Contacts owner;//该联系人的所属账户的联系人集合。
        private string ringName;//该联系人的联系铃声。
        private bool isVoicEmail;//是否是语音邮箱，当但其值为true时，来电时中铃声设置用语音邮箱进行通知。
        private string groupName;//该联系人所属的组名称。
        private Organizations _orgInfos;//该联系人的工作组织集合。
        private OtherContMeths _otherContMeths;//该联系人的其他联系方式。
        /// <summary>
        /// Names of the members changed while State was Modified or Added, without duplicates, in
        /// order of first change; the insert and update builders walk it to decide which people
        /// columns to write.
        /// </summary>
        private List<string> editMemberList;//编辑的成员。
        

		/// <summary>
		/// Creates every child collection up front, so Phones, OrgInfos and OtherContMeths never
		/// return null and the builders can loop over them without null checks; the Photo receives
		/// this instance as its back-reference.
		/// </summary>
		public PeopleInfo()//构造函数。
		{
			// -1 marks a contact with no assigned Id yet.
			_personId = -1;
			_phones = new Phones();
			_orgInfos = new Organizations();
			_otherContMeths = new OtherContMeths();
			editMemberList = new List<string>();
			photo = new Photo(this);
		}

        /// <summary>
        /// 根据Id、联系人姓名和附注创建联系人类的实体，联系人的其他信息没有初始化。
        /// </summary>
        /// <param name="personId"></param>
        /// <param name="personName"></param>
        /// <param name="notes"></param>
        public PeopleInfo(int personId, string personName, string notes)
            : this()
        {
            // Assigned to the field directly; PersonId is not a tracked member in any case.
            _personId = personId;
            // These go through the setters, so they are recorded only if the default State value
            // is Modified or Added; otherwise a later insert or update will not include name or
            // notes unless they are set again after State changes.
            PersonName = personName;
            Notes = notes;
        }
        //联系人是否为星标联系人
        public bool IsStarred
        {
            get { return isStarred; }
            set
            {
                isStarred = value;
                // Recording "IsStarred" also makes the insert and update builders emit
                // groupmembership statements for the starred group.
                this.SetEditMember("IsStarred");
            }
        }

        //联系人照片
        public Photo Photo
        {
            get { return photo; }
        }
        //联系人组id
        public int GroupId
        {
            get { return groupId; }
            set
            {
                // Saves the previous value on every assignment, so after two sets (3 to 5, then 5
                // to 7) OldGroupId is 5, not the original 3; BuildGroupmembershipUpdateSql
                // compares this with allGroupId.
                oldGroupId = groupId;
                groupId = value;
                this.SetEditMember("GroupId");
            }
        }
        //联系人组名称
        public string GroupName
        {
            // Plain storage: changing the name is not recorded and no builder writes it.
            get { return groupName; }
            set { groupName = value; }
        }
        /// <summary>
        /// 原联系人组Id
        /// </summary>
        public int OldGroupId
        {
            get { return oldGroupId; }
        }

        /// <summary>
        /// 获取或设置联系人在默认联系人组里面的Id。
        /// </summary>
        public int AllGroupId
        {
            get { return allGroupId; }
            // Not tracked as an edit; BuildGroupmembershipInsertSql and
            // BuildGroupmembershipUpdateSql compare it with GroupId and OldGroupId.
            set { allGroupId = value; }
        }
        //联系人组是所属的联系人账户在groupmembership表的主键。
        public int GroupMemId
        {
            get { return groupMemId; }
            // Not tracked; only read as the where key of the groupmembership update.
            set { groupMemId = value; }
        }
        //联系人的所属账户。
        public Contacts Owner
        {
            get { return owner; }
            set { owner = value; }
        }

        //联系人状态
        public State State
        {
            // Setting State neither clears nor fills editMemberList; only ResetState clears it.
            get { return _state; }
            set { _state = value; }
        }

        //联系人名字
        public string PersonName
        {
            get { return _personName; }
            set
            {
                _personName = value;
                this.SetEditMember("PersonName");
            }
        }
        /// <summary>
        /// 获取或设置联系人的铃声。
        /// </summary>
        public string RingName
        {
            get { return ringName; }
            set
            {
                ringName = value;
                this.SetEditMember("RingName");
            }
        }
        /// <summary>
        /// 当其值为true，表示来电时铃声设置为用语音邮箱进行通知，此时设置的铃声路径被忽略。
        /// </summary>
        public bool IsVoicEmail
        {
            get { return isVoicEmail; }
            set
            {
                isVoicEmail = value;
                this.SetEditMember("IsVoicEmail");
            }
        }

		//联系人Id
		public int PersonId
		{
			get{return _personId;}
			// Changing the Id is not recorded, and every builder reads the current value, so it
			// must be final before GetSqlByState is called.
			set{_personId = value;}
		}

		//联系人附注
		public string Notes
		{
			get{ return _notes;}
			set{_notes = value;
                this.SetEditMember("Notes");
			}
		}

        /// <summary>
        /// 设置联系人照片。
        /// </summary>
        /// <param name="data"></param>
        public void SetPersonIcon(byte[] data)
        {
            // A null array leaves the current photo unchanged.
            if (data != null)
            {
                MemoryStream stream = new MemoryStream(data);
                // The MemoryStream is left open because Image.FromStream needs its source stream
                // for as long as the image is used.
                photo.Data = Image.FromStream(stream);
            }
        }

        /// <summary>
        /// 获取联系人的其他联系方式。
        /// </summary>
        public OtherContMeths OtherContMeths
		{
			get{ return _otherContMeths;}
		}
        /// <summary>
        /// 获取联系人的工作组织
        /// </summary>
        public Organizations OrgInfos
		{
			get{return _orgInfos;}
		}

        /// <summary>
        /// 获取联系人的电话号码集合。
        /// </summary>
        public Phones Phones
		{
			get{ return _phones; }
		}
        /// <summary>
        /// 联系人处于修改或添加状态时，记录被编辑的成员。
        /// </summary>
        /// <param name="name"></param>
        private void SetEditMember(string name)
        {
            // Edits made while State is Unchanged or Deleted are dropped, which is why callers
            // must set State before changing tracked properties.
            if (this.State == State.Modified || this.State == State.Added)
            {
                // Repeated edits of one member keep a single entry, so each column appears at most
                // once in the built SQL.
                if (!editMemberList.Contains(name))
                {
                    editMemberList.Add(name);
                }
            }
        }
        /// <summary>
        /// 获取联系人的主手机号码。
        /// </summary>
        /// <returns></returns>
        public string GetPrimMobileNo()
        {
            // Returns the number of the primary mobile entry found by Phones, or an empty string
            // when there is none, so callers never receive null.
            PhoneInfo phn = this.Phones.GetPrimaryPhoneInfo(PhoneType.MobileTel);
            if (phn != null)
            {
                return phn.Number;
            }
            return String.Empty;
        }
        /// <summary>
        /// 获取联系人的主工作电话号码。
        /// </summary>
        /// <returns></returns>
        public string GetPrimWorkNo()
        {
            PhoneInfo phn = this.Phones.GetPrimaryPhoneInfo(PhoneType.WorkTel);
            if (phn != null)
            {
                return phn.Number;
            }
            return String.Empty;
        }
        /// <summary>
        /// 获取联系人的所用电话类型的主电话信息。
        /// </summary>
        /// <param name="phoneType"></param>
        /// <returns></returns>
        public PhoneInfo GetPrimaryPhoneInfo(PhoneType phoneType)
        {
            // Unlike the Get...No helpers, this returns the PhoneInfo itself and passes on null
            // when no primary entry of that type exists.
            return this.Phones.GetPrimaryPhoneInfo(phoneType);
        }

        /// <summary>
        /// Primary work fax number, or an empty string when the collection has no such entry.
        /// </summary>
        public string GetPrimWorkFax()
        {
            PhoneInfo phn = this.Phones.GetPrimaryPhoneInfo(PhoneType.WorkFax);
            if (phn != null)
            {
                return phn.Number;
            }
            return String.Empty;
        }

        /// <summary>
        /// Primary home number, or an empty string when the collection has no such entry.
        /// </summary>
        public string GetPrimHomeNo()
        {
            PhoneInfo phn = this.Phones.GetPrimaryPhoneInfo(PhoneType.HomeTel);
            if (phn != null)
            {
                return phn.Number;
            }
            return String.Empty;
        }
        /// <summary>
        /// 获取联系人的家庭地址。
        /// </summary>
        /// <returns></returns>
        public string GetPrimHomeAddress()
        {
            // Looks up the primary postal address captioned Home and returns its text, or an empty
            // string if none is found.
            OtherContMethInfo omInfo = this.OtherContMeths.GetPrimaryContMethInfo
                (ContMethkind.PostalAddress, CaptionType.Home);
            if (omInfo != null)
            {
                return omInfo.ContMethName;
            }
            return String.Empty;
        }
        /// <summary>
        /// 获取联系人所属的工作单位。
        /// </summary>
        /// <returns></returns>
        public string GetPrimCompany()
        {
            // Asks OrgInfos for the primary organization captioned Work; an empty string means
            // none was found.
            OrganizationsInfo org = OrgInfos.GetPrimaryOrgInfo(OrgCaptionType.Work);
            if (org != null)
            {
                return org.OrgName;
            }
            return String.Empty;
        }
        /// <summary>
        /// 获取联系人的工作Email。
        /// </summary>
        /// <returns></returns>
        public string GetPrimWorkEmail()
        {
            OtherContMethInfo omInfo = this.OtherContMeths.GetPrimaryContMethInfo
                (ContMethkind.Email, CaptionType.Work);
            if (omInfo != null)
            {
                return omInfo.ContMethName;
            }
            return String.Empty;
        }

        /// <summary>
        /// 获取联系人的家庭Email。
        /// </summary>
        /// <returns></returns>
        public string GetPrimHomeEmail()
        {
            OtherContMethInfo omInfo = this.OtherContMeths.GetPrimaryContMethInfo
                (ContMethkind.Email, CaptionType.Home);
            if (omInfo != null)
            {
                return omInfo.ContMethName;
            }
            return String.Empty;
        }
        /// <summary>
        /// 获取联系人的Email信息。
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public OtherContMethInfo GetEmailInfo(CaptionType type)
        {
            // Returns the item itself, or whatever GetPrimaryContMethInfo yields when nothing
            // matches; the IM and postal helpers below use the same lookup with another kind.
            return this.OtherContMeths.GetPrimaryContMethInfo
             (ContMethkind.Email, type);
        }
        /// <summary>
        /// 获取联系人的聊天账号信息。
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public OtherContMethInfo GetIMInfo(CaptionType type)
        {
            return this.OtherContMeths.GetPrimaryContMethInfo
            (ContMethkind.IM, type);
        }
        /// <summary>
        /// 获取联系人常见邮寄地址。
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public OtherContMethInfo GetPostalAddressInfo(CaptionType type)
        {
            return this.OtherContMeths.GetPrimaryContMethInfo
            (ContMethkind.PostalAddress, type);
        }
        /// <summary>
        /// 根据当前联系人状态生成SQL语句后，由SqlCreator类负责执行。
        /// </summary>
        /// <returns></returns>
        public List<string> GetSqlByState()
        {
            // A fresh list per call, so calling twice without ResetState builds the same
            // statements again.
            List<string> sqlList = new List<string>();
            switch (this._state)
            {
                case State.Added:
                    this.BuildInsertSql(sqlList);
                    break;
                case State.Deleted:
                    this.BuildDelSql(sqlList);
                    break;
                case State.Modified:
                    this.BuildUpdateSql(sqlList);
                    break;
                // Any other state, such as Unchanged, yields an empty list.
                default:
                    break;
            }
            return sqlList;
        }
        /// <summary>
        /// 创建联系人的删除sql语句。
        /// </summary>
        /// <param name="sqlList"></param>
        private void BuildDelSql(List<string> sqlList)
        {
            //person表
            string sql = "delete from [people] where _id='" +
                this.PersonId + "'";
            // The people row goes first, then at most one delete per child table; groupmembership
            // rows are not touched here.
            sqlList.Add(sql);
            //phones表
            string phoneList = string.Empty;
            // Joins all phone ids into one where clause; ids 3 and 5 give "delete from [phones]
            // where _id='3' or _id='5'".
            int count = this.Phones.Count;
            string sqlFormatStr = "delete from [phones] where {0}";
            for (int i = 0; i < count; i++)
            {
                PhoneInfo phn = this.Phones[i];
                if (i > 0)
                {
                    phoneList += " or ";
                }
                phoneList += "_id='" + phn.PhoneId + "'";
            }
            // No phones means no phones statement at all, rather than a delete with an empty where
            // clause.
            if (!string.IsNullOrEmpty(phoneList))
            {
                sqlList.Add(string.Format(sqlFormatStr, phoneList));
            }
            //contact_methods表
            string cmList = string.Empty;
            sqlFormatStr = "delete from [contact_methods] where {0}";
            // Same pattern for contact methods; the same skip applies when the collection is
            // empty.
            count = this.OtherContMeths.Count;
            for (int i = 0; i < count; i++)
            {
                OtherContMethInfo omInfo = this.OtherContMeths[i];
                if (i > 0)
                {
                    cmList += " or ";
                }
                cmList += "_id='" + omInfo.ContMethId + "'";
            }
            if (!string.IsNullOrEmpty(cmList))
            {
                sqlList.Add(string.Format(sqlFormatStr, cmList));
            }
            //organizations表
            string orgList = string.Empty;
            sqlFormatStr = "delete from [organizations] where {0}";
            // Same pattern for organizations, keyed by OrgId.
            count = this.OrgInfos.Count;
            for (int i = 0; i < count; i++)
            {
                OrganizationsInfo org = this.OrgInfos[i];
                if (i > 0)
                {
                    orgList += " or ";
                }
                orgList += "_id='" + org.OrgId + "'";
            }
            if (!string.IsNullOrEmpty(orgList))
            {
                sqlList.Add(string.Format(sqlFormatStr, orgList));
            }

        }
        /// <summary>
        /// 创建联系人的更新sql语句。
        /// </summary>
        /// <param name="sqlList"></param>
        private void BuildUpdateSql(List<string> sqlList)
        {
            // The people update is added only when editMemberList yields a set clause, but the
            // phone, organization, contact method and groupmembership builders run every time,
            // driven by their own edit lists.
            string updatePersonSql = "update [people] set {0} where _id='" +
                this.PersonId + "'";
            int count = editMemberList.Count;
            if (count > 0)
            {
                //person表
                string personUpdateSql = string.Empty;
                for (int i = 0; i < count; i++)
                {
                    // Entries with no case here, such as "GroupId" and "RingName", add nothing to
                    // the people update; GroupId is handled by BuildGroupmembershipUpdateSql.
                    string subStr = editMemberList[i];
                    switch (subStr)
                    {
                        case "PersonName":
                            
                            if (!string.IsNullOrEmpty(personUpdateSql))
                            {
                                personUpdateSql += ",";
                            }
                            // Passed by ref, so the field itself is replaced by the checked value
                            // before it is placed in the quotes.
                            PriviZo.quaroVel.DataAccessBase.CheckUnlawful(ref _personName);
                            personUpdateSql += "name='" + this._personName + "'";
                            break;
                        case "Notes":
                            if (!string.IsNullOrEmpty(personUpdateSql))
                            {
                                personUpdateSql += ",";
                            }
                            PriviZo.quaroVel.DataAccessBase.CheckUnlawful(ref _notes);
                            personUpdateSql += "notes='" + this._notes + "'";
                            break; 
                        case "IsVoicEmail":
                            if (!string.IsNullOrEmpty(personUpdateSql))
                            {
                                personUpdateSql += ",";
                            }
                            // Booleans are stored as 0 or 1; true becomes send_to_voicemail=1.
                            int istrue = Convert.ToInt32(isVoicEmail);
                            personUpdateSql += "send_to_voicemail=" + istrue + "";
                            break;
                        case "IsStarred":
                            if (!string.IsNullOrEmpty(personUpdateSql))
                            {
                                personUpdateSql += ",";
                            }
                            // The groupmembership statement built next is added to sqlList before
                            // the people update, which is added only after the loop.
                            personUpdateSql += "Starred=" + Convert.ToInt32(this.IsStarred) + "";
                            //Starred值为0时表示非星标联系人，为1时表示星标联系人。
                            /*同时应该修改groupmembership表*/
                            this.BuildStaredUpdateSql(sqlList);
                            break;
                        default:
                            break;
                    }
                }
                // For edits [PersonName, IsStarred] with name x and Id 7 this gives "update
                // [people] set name='x',Starred=1 where _id='7'".
                if (!string.IsNullOrEmpty(personUpdateSql))
                {
                    sqlList.Add(string.Format(updatePersonSql, personUpdateSql));
                }
            }
            //phones表
            this.BuildPhoneUpdateSqls(sqlList);
            //org表
            this.BuildOrgUpdateSqls(sqlList);
            //其他联系方式
            this.BuildOtherConMethUpdateSqls(sqlList);
            //groupmembership表
            this.BuildGroupmembershipUpdateSql(sqlList);
        }
        /// <summary>
        /// 创建联系人的更新联系组的更新sql语句。
        /// </summary>
        /// <param name="sqlList"></param>
        private void BuildGroupmembershipUpdateSql(List<string> sqlList)
        {
            // Runs only when GroupId was set while State was Modified or Added.
            if (this.editMemberList.Contains("GroupId"))
            {
                string updateGrpmSql = string.Empty;
                // When the previous group equals the default group, there is no separate
                // membership row to move, so a new row is inserted for the new group.
                if (this.allGroupId == this.oldGroupId)
                {
                    // Example: allGroupId 1, OldGroupId 1, GroupId 4 inserts (person, 4).
                    updateGrpmSql = "insert into [groupmembership] (person,group_id) values(" + this._personId + "," +
                        this.GroupId + ")";
                }
                else
                {
                  // Otherwise the existing row named by GroupMemId is repointed; allGroupId 1,
                  // OldGroupId 2, GroupId 4 sets group_id=4 on that row.
                  updateGrpmSql = "update groupmembership set [group_id]=" +
                      this.GroupId + " where [_id]=" +
                      this.GroupMemId + "";
                }
                sqlList.Add(updateGrpmSql);
            }
        }

        /// <summary>
        /// 创建联系人的添加sql语句。
        /// </summary>
        /// <param name="sqlList"></param>
        private void BuildInsertSql(List<string> sqlList)
        {
            // With no recorded edits nothing is built: neither the people row nor any phones,
            // organizations, contact methods or groupmembership.
            int count = this.editMemberList.Count;
            if (count > 0)
            {
                //person表
                string personNameMem = string.Empty;
                string personContMem = string.Empty;
                // _id is always present; {0} receives the extra column names and {1} the matching
                // values, each with a leading comma.
                string insertPersonSql = "insert into [people] ( _id {0})" +
                   "  values('" + this._personId + "' {1})";
               
                // The column and value strings grow in the same order, so each name lines up with
                // its value.
                foreach (string subStr in editMemberList)
                {
                    switch (subStr)
                    {
                        case "PersonName":
                            if (string.IsNullOrEmpty(this._personName))
                            {
                                // continue moves to the next recorded member, so an empty name or
                                // empty notes leave the column out of the insert.
                                continue;
                            }
                            PriviZo.quaroVel.DataAccessBase.CheckUnlawful(ref _personName);
                            personNameMem += ",name";
                            personContMem += ",'" + this._personName + "'";
                            break;
                        case "Notes":
                            if (string.IsNullOrEmpty(this._notes))
                            {
                                continue;
                            }
                            PriviZo.quaroVel.DataAccessBase.CheckUnlawful(ref _notes);
                            personNameMem += ",notes";
                            personContMem += ",'" + this._notes + "'";
                            break;
                        case "IsVoicEmail":
                            // Voicemail and starred flags are written even when false, as 0.
                            int istrue = Convert.ToInt32(isVoicEmail);
                            personNameMem += ",send_to_voicemail";
                            personContMem += "," + istrue + "";
                            break;
                        case "IsStarred":
                            personNameMem += ",Starred";
                            personContMem += "," + Convert.ToInt32(this.IsStarred) + "";
                            /*同时应该修改groupmembership表*/
                            if (this.IsStarred)
                            {
                                // Only a starred contact needs a starred-group membership row;
                                // this statement lands in sqlList before the people insert.
                                this.BuildStaredInsertSql(sqlList);
                            }
                            break;
                        default:
                            break;
                    }
                }
                // Example: Id 7 and edits [PersonName, IsStarred] with name x give "insert into
                // [people] ( _id ,name,Starred)  values('7' ,'x',1)".
                insertPersonSql = string.Format(insertPersonSql, personNameMem, personContMem);
                sqlList.Add(insertPersonSql);
                //phones表
                this.BuildPhoneInsertSqls(sqlList);
                //org表
                this.BuildOrgInsertSqls(sqlList);
                //其他联系方式
                this.BuildOtherConMethInsertSqls(sqlList);
                //groupmembership表
                this.BuildGroupmembershipInsertSql(sqlList);
            }
        }
        /// <summary>
        /// 创建联系人的星标成员的添加sql语句。
        /// </summary>
        /// <param name="sqlList"></param>
        private void BuildStaredInsertSql(List<string> sqlList)
        {
            // The starred group id starts at 0, so if neither source supplies one the check below
            // treats it as missing.
            int starredGrpId = 0;
            string starredGroupSyncId = string.Empty;
            // Without an owning account collection, the id and sync id come from ContactsDB;
            // otherwise the owner's cached values are used.
            if (this.owner == null)
            {
                ContactsDB.BuildStarredGroupId(ref starredGrpId, ref starredGroupSyncId);
            }
            else
            {
                starredGrpId = this.owner.StarredGroupId;
                starredGroupSyncId = this.owner.StarredGroupSyncId;
            }
            // Any id below 1 counts as missing, and ContactsDB.InsertStarredGroup is asked to
            // provide one through the ref argument.
            if (starredGrpId < 1)
            {
                ContactsDB.InsertStarredGroup(ref starredGrpId);
            }
            // group_sync_id is quoted as text while person and group_id are written as numbers.
            string newMember = "insert into [groupmembership](person,group_id,group_sync_id)"+
                            "values (" + this.PersonId + "," + starredGrpId
                            + ",'" + starredGroupSyncId + "')";
            sqlList.Add(newMember);
        }
        /// <summary>
        /// 创建联系人星标成组成员的更新sql语句。
        /// </summary>
        /// <param name="sqlList"></param>
        private void BuildStaredUpdateSql(List<string> sqlList)
        {
            // Resolves the starred group the same way as BuildStaredInsertSql, then adds a row or
            // removes it according to the current flag.
            string sql;
            int starredGrpId = 0;
            string starredGroupSyncId = string.Empty;
            if (this.owner == null)
            {
                ContactsDB.BuildStarredGroupId(ref starredGrpId, ref starredGroupSyncId);
            }
            else
            {
                starredGrpId = this.owner.StarredGroupId;
                starredGroupSyncId = this.owner.StarredGroupSyncId;
            }
            if (starredGrpId < 1)
            {
                ContactsDB.InsertStarredGroup(ref starredGrpId);
            }
            // Starring inserts a membership row; unstarring deletes the contact's rows matching
            // either the group id or the sync id, so a row that matches only one of them is still
            // removed.
            if (this.isStarred)
            {
               sql = "insert into [groupmembership](person,group_id,group_sync_id)" +
                   "values (" + this.PersonId + "," + starredGrpId
                   + ",'" + starredGroupSyncId + "')";
            }
            else
            {
                sql = "delete from [groupmembership] where person=" + this.PersonId +
                    " and (group_id=" + starredGrpId +
                          " or group_sync_id='" + starredGroupSyncId + "')";
            }
            sqlList.Add(sql);
        }
        /// <summary>
        /// 创建联系人所属组的添加sql语句。
        /// </summary>
        /// <param name="sqlList"></param>
        private void BuildGroupmembershipInsertSql(List<string> sqlList)
        {
            // A null list makes the call a no-op.
            if (sqlList == null)
            {
                return;
            }
            string insertGrpm = "insert into [groupmembership] (person,group_id) values(" + this._personId +
            "," + this.GroupId + ")";
            // A new contact placed in a group other than the default one is also added to the
            // default group; if GroupId equals allGroupId only one insert is built.
            if ((this.GroupId != this.allGroupId) && (this.State == State.Added))
            {
                // Both inserts share one list entry separated by "; ", so whatever executes the
                // list must accept several statements in one string. Example: Id 7, GroupId 4,
                // allGroupId 1 gives inserts of (7,4) and (7,1).
                insertGrpm += "; insert into [groupmembership] (person,group_id) values(" + this._personId +
            "," + this.allGroupId + ")";
            }
            sqlList.Add(insertGrpm);
        }
        /// <summary>
        /// 创建联系人的其他联系方式的更新sql语句。
        /// </summary>
        /// <param name="contMeth"></param>
        /// <returns></returns>
        private string BuildOtherConMethUpdateSql(OtherContMethInfo contMeth)
        {
            // Builds the set clause from the item's own EditMembers and keys the update by
            // ContMethId.
            string sqlFormat = @"update [contact_methods] set {0} where _id='{1}'";
            string cmsql = string.Empty;
            int count = contMeth.EditMembers.Count;
            cmsql = string.Empty;
            for (int i = 0; i < count; i++)
            {
                switch (contMeth.EditMembers[i])
                {
                    case "ContMethName":
                        // Adds a comma only when the clause already has a field, so the first
                        // field has none: "data='d',isprimary='1'".
                        this.CheckfieldSqlEmpty(ref cmsql);
                        // The checked value is written back to the item before being quoted.
                        contMeth.ContMethName = PriviZo.quaroVel.DataAccessBase.CheckUnlawful(contMeth.ContMethName);
                        cmsql += "data='" + contMeth.ContMethName + "'";
                        break;
                    case "ContMethkind":
                        this.CheckfieldSqlEmpty(ref cmsql);
                        int kind =(int)contMeth.ContMethkind;
                        cmsql += "kind='" + kind + "'";
                        break;
                    case "Isprimary":
                        this.CheckfieldSqlEmpty(ref cmsql);
                        int isprimary = Convert.ToInt32(contMeth.Isprimary);
                        cmsql += "isprimary='" + isprimary + "'";
                        break;
                    case "Label":
                        // A label is written only for a Custom caption; for other captions the
                        // edit is skipped.
                        if (contMeth.CaptionType != CaptionType.Custom)
                        {
                            continue;
                        }
                        this.CheckfieldSqlEmpty(ref cmsql);
                        contMeth.Label = PriviZo.quaroVel.DataAccessBase.CheckUnlawful(contMeth.Label);
                        cmsql += "label='" + contMeth.Label + "'";
                        break;
                    case "CaptionType":
                        this.CheckfieldSqlEmpty(ref cmsql);
                        // For IM entries the caption is stored as text in aux_data via
                        // ConvertCaptionTypeOfIM; for other kinds the numeric caption goes to
                        // type.
                        if (contMeth.ContMethkind == ContMethkind.IM)
                        {
                            string aux_data = contMeth.ConvertCaptionTypeOfIM();
                            cmsql += "aux_data='" + aux_data + "'";
                        }
                        else
                        {
                            int type = (int)contMeth.CaptionType;
                            cmsql += "type='" + type + "'";
                        }
                        break;
                    default:
                        break;
                }
            }
            // An empty clause, when no edit matched a case, returns an empty string, which the
            // caller skips.
            if (!string.IsNullOrEmpty(cmsql))
            {
                return String.Format(sqlFormat, cmsql, contMeth.ContMethId);
            }
            return string.Empty;
        }
        /// <summary>
        /// 创建联系人的其他联系方式的更新sql语句。
        /// </summary>
        /// <param name="sqlList"></param>
        private void BuildOtherConMethUpdateSqls(List<string> sqlList)
        {
            if (sqlList == null)
            {
                return;
            }
            string sql = string.Empty;
            foreach (OtherContMethInfo om in this.OtherContMeths)
            {
                // An item added to a contact that already exists (owner Modified) needs an insert;
                // every other item gets an update, which is empty and skipped when it has no
                // edits.
                if (om.Owner.State == State.Modified &&
                    om.State == State.Added)
                {
                    sql = this.BuildOtherConMethInsertSql(om);
                }
                else
                {
                    sql = this.BuildOtherConMethUpdateSql(om);
                }
                if (!string.IsNullOrEmpty(sql))
                {
                    sqlList.Add(sql);
                }
            }
        }
        /// <summary>
        /// 创建联系人的其他联系方式的添加sql语句。
        /// </summary>
        /// <param name="contMeth"></param>
        /// <returns></returns>
        private string BuildOtherConMethInsertSql(OtherContMethInfo contMeth)
        {
            // isprimary is always inserted, even when not edited, while kind is added only when
            // ContMethkind is among the edits.
            int prim = Convert.ToInt32(contMeth.Isprimary);
            int kind = (int)contMeth.ContMethkind;
            // {0} receives column names starting with person and {1} the matching values starting
            // with the Id.
            string insertOtherContMethSql = "insert into [contact_methods] ({0},isprimary) values({1},"+ prim +")";
            string cmNamesql = string.Empty;
            string cmContsql = string.Empty;
            List<string> editList = contMeth.EditMembers;
            // The person column is fixed first, so the result is never empty even when EditMembers
            // is empty.
            cmNamesql = "person";
            cmContsql = ""+this._personId+"";
            foreach (string str in editList)
            {
                switch (str)
                {
                    case "ContMethName":
                        cmNamesql += ",data";
                        contMeth.ContMethName = PriviZo.quaroVel.DataAccessBase.CheckUnlawful(contMeth.ContMethName);
                        cmContsql += ",'" + contMeth.ContMethName + "'";
                        break;
                    case "ContMethkind":
                        cmNamesql += ",kind";
                        // Example: Id 7, edits [ContMethName, ContMethkind], data d, a kind that
                        // casts to 1 and a non-primary flag give "insert into [contact_methods]
                        // (person,data,kind,isprimary) values(7,'d','1',0)".
                        cmContsql += ",'" + kind + "'";
                        break;
                    case "Label":
                        if (contMeth.CaptionType != CaptionType.Custom)
                        {
                            continue;
                        }
                        cmNamesql += ",label";
                        contMeth.Label = PriviZo.quaroVel.DataAccessBase.CheckUnlawful(contMeth.Label);
                        cmContsql += ",'" + contMeth.Label + "'";
                        
                        break;
                    case "CaptionType":
                        // IM entries keep their caption in aux_data as text, and here type
                        // receives the numeric kind, not the caption.
                        if (contMeth.ContMethkind == ContMethkind.IM)
                        {
                            string aux_data = contMeth.ConvertCaptionTypeOfIM();
                            cmNamesql += ",aux_data";
                            cmContsql += ",'" + aux_data + "'";
                            // This adds a type column; if ContMethkind is also among the edits,
                            // kind appears too from the same number.
                            cmNamesql +=  ",type";
                            cmContsql += "," + kind + "";
                        }
                        else
                        {
                            int type = (int)contMeth.CaptionType;
                            cmNamesql += ",type";
                            cmContsql += ",'" + type + "'";
                        }
                        break;
                    default:
                        break;
                }
            }
            // The column list and value list are built in step, so their counts match.
            return String.Format(insertOtherContMethSql, cmNamesql, cmContsql);
        }
        /// <summary>
        /// 创建联系人的其他联系方式的添加sql语句。
        /// </summary>
        /// <param name="sqlList"></param>
        private void BuildOtherConMethInsertSqls(List<string> sqlList)
        {
            if (sqlList == null)
            {
                return;
            }
            string sql = string.Empty;
            // Used for new contacts, where every contact method is inserted whatever its own
            // state.
            foreach (OtherContMethInfo om in this.OtherContMeths)
            {
                sql = this.BuildOtherConMethInsertSql(om);
                if (!string.IsNullOrEmpty(sql))
                {
                    sqlList.Add(sql);
                }
            }
        }
        /// <summary>
        /// 创建联系人的单位信息的更新sql语句。
        /// </summary>
        /// <param name="org"></param>
        /// <returns></returns>
        private string BuildOrgUpdateSql(OrganizationsInfo org)
        {
            // Same shape as BuildOtherConMethUpdateSql, for the organizations table keyed by
            // OrgId.
            string sqlFormat = @"update [organizations] set {0} where _id='{1}'";
            string orgsSql = string.Empty;
            
            List<string> editList = org.EditMembers;
            int count = editList.Count;
            for (int i = 0; i < count; i++)
            {
                switch (editList[i])
                {
                    case "OrgName":
                        this.CheckfieldSqlEmpty(ref orgsSql);
                        org.OrgName = PriviZo.quaroVel.DataAccessBase.CheckUnlawful(org.OrgName);
                        orgsSql += "company='" + org.OrgName + "'";
                        break;
                    case "Position":
                        this.CheckfieldSqlEmpty(ref orgsSql);
                        org.Position = PriviZo.quaroVel.DataAccessBase.CheckUnlawful(org.Position);
                        orgsSql += "title='" + org.Position + "'";
                        break;
                    case "Isprimary":
                        this.CheckfieldSqlEmpty(ref orgsSql);
                        int isprimary = Convert.ToInt32(org.Isprimary);
                        orgsSql += "isprimary='" + isprimary + "'";
                        break;
                    case "Label":
                        // Only a Custom caption writes its label; other captions ignore label
                        // edits.
                        if (org.CaptionType != OrgCaptionType.Custom)
                        {
                            continue;
                        }
                        this.CheckfieldSqlEmpty(ref orgsSql);
                        org.Label = PriviZo.quaroVel.DataAccessBase.CheckUnlawful(org.Label);
                        orgsSql += "label='" + org.Label + "'";
                        break;
                    case "CaptionType":
                        this.CheckfieldSqlEmpty(ref orgsSql);
                        int type = (int)org.CaptionType;
                        orgsSql += "type='" + type + "'";
                        break;
                    default:
                        break;
                }
            }
            // No matching edits yields an empty string so BuildOrgUpdateSqls adds nothing.
            if (!string.IsNullOrEmpty(orgsSql))
            {
                return String.Format(sqlFormat, orgsSql, org.OrgId);
            }
            return string.Empty;
        }
        /// <summary>
        /// 创建联系人的单位信息的更新sql语句。
        /// </summary>
        /// <param name="sqlList"></param>
        private void BuildOrgUpdateSqls(List<string> sqlList)
        {
            if (sqlList == null)
            {
                return;
            }
            string sql = string.Empty;
            foreach (OrganizationsInfo org in this.OrgInfos)
            {
                // New organizations on an existing contact are inserted; all others get an update
                // built from their edit list.
                if (org.Owner.State == State.Modified &&
                    org.State == State.Added)
                {
                    sql = this.BuildOrgInsertSql(org);
                }
                else
                {
                    sql = this.BuildOrgUpdateSql(org);
                }
                if (!string.IsNullOrEmpty(sql))
                {
                    sqlList.Add(sql);
                }
            }
        }
        /// <summary>
        /// 创建联系人的单位信息的添加sql语句。
        /// </summary>
        /// <param name="org"></param>
        /// <returns></returns>
        private string BuildOrgInsertSql(OrganizationsInfo org)
        {
            // Unlike the contact method insert, isprimary here is written only when it was edited.
            string nameStr =string.Empty;
            string contStr = string.Empty;
            List<string> editList = org.EditMembers;
            nameStr = "person";
            contStr =""+this._personId+"";
            // Example: Id 7 with edits [OrgName, Position] gives "insert into [organizations]
            // (person,company,title) values(7,'c','t')".
            string insertOrgSql = @"insert into [organizations] ({0}) values({1})";
            foreach (string str in editList)
            {
                switch (str)
                {
                    case "OrgName":
                        nameStr += ",company";
                        org.OrgName = PriviZo.quaroVel.DataAccessBase.CheckUnlawful(org.OrgName);
                        contStr += ",'" + org.OrgName + "'";
                        break;
                    case "Position":
                        nameStr += ",title";
                        org.Position = PriviZo.quaroVel.DataAccessBase.CheckUnlawful(org.Position);
                        contStr += ",'" + org.Position + "'";
                        break;
                    // The flag is converted to 0 or 1 and quoted like the other values.
                    case "Isprimary":
                        nameStr += ",isprimary";
                        int isprimary = Convert.ToInt32(org.Isprimary);
                        contStr += ",'" + isprimary + "'";
                        break;
                    case "Label":
                        if (org.CaptionType != OrgCaptionType.Custom)
                        {
                            continue;
                        }
                        nameStr += ",label";
                        org.Label = PriviZo.quaroVel.DataAccessBase.CheckUnlawful(org.Label);
                        contStr += ",'" + org.Label + "'";
                        break;
                    case "CaptionType":
                        int type = (int)org.CaptionType;
                        nameStr += ",type";
                        contStr += ",'" + type + "'";
                        break;
                    default:
                        break;
                }
            }
            return String.Format(insertOrgSql, nameStr,contStr);
        }
        /// <summary>
        /// 创建联系人的单位信息的添加sql语句。
        /// </summary>
        /// <param name="sqlList"></param>
        private void BuildOrgInsertSqls(List<string> sqlList)
        {
            if (sqlList == null)
            {
                return;
            }
            string sql = string.Empty;
            // Used for new contacts, so every organization is inserted regardless of its own
            // state.
            foreach (OrganizationsInfo org in this.OrgInfos)
            {
                sql = this.BuildOrgInsertSql(org);
                if (!string.IsNullOrEmpty(sql))
                {
                    sqlList.Add(sql);
                }
            }
        }
        /// <summary>
        /// 创建联系人的电话信息的更新sql语句。
        /// </summary>
        /// <param name="phone"></param>
        /// <returns></returns>
        private string BuildPhoneUpdateSql(PhoneInfo phone)
        {
            // Builds the phones set clause from the phone's EditMembers and keys the update by
            // PhoneId.
            List<string> editList = phone.EditMembers;
            int count = editList.Count;
            string phoneSql = string.Empty;
            string sqlFormat = @"update [phones] set {0} where _id='{1}'";
            for (int i = 0; i < count; i++)
            {
                switch (editList[i])
                {
                    case "Number":
                        this.CheckfieldSqlEmpty(ref phoneSql);
                        // The checked number is written back first, and number_key is read
                        // afterwards from phone.NumberKey, so a number edit always updates both
                        // columns together.
                        phone.Number = PriviZo.quaroVel.DataAccessBase.CheckUnlawful(phone.Number);
                        phoneSql += "number='" + phone.Number + "'";
                        phoneSql += ",number_key='" + phone.NumberKey + "'";
                        break;
                    case "Isprimary":
                        this.CheckfieldSqlEmpty(ref phoneSql);
                        int isprimary = Convert.ToInt32(phone.Isprimary);
                        phoneSql += "isprimary='" + isprimary + "'";
                        break;
                    case "PhoneType":
                        this.CheckfieldSqlEmpty(ref phoneSql);
                        int phoneType =  (int)phone.PhoneType;
                        phoneSql += "type='" + phoneType + "'";
                        break;
                    case "Label":
                        // Labels are stored only for custom phone types; other types skip the
                        // label edit.
                        if (phone.PhoneType != PhoneType.CustomTel)
                        {
                            continue;
                        }
                        this.CheckfieldSqlEmpty(ref phoneSql);
                        phone.Label = PriviZo.quaroVel.DataAccessBase.CheckUnlawful(phone.Label);
                        phoneSql += "label='" + phone.Label + "'";
                        break;
                    default:
                        break;
                }
            }
            // With no matching edits an empty string is returned and BuildPhoneUpdateSqls adds
            // nothing.
            if (!string.IsNullOrEmpty(phoneSql))
            {
                return String.Format(sqlFormat, phoneSql, phone.PhoneId);
            }
            return string.Empty;
        }
        /// <summary>
        /// 检查联系人的所有手机号码是否为空。
        /// </summary>
        /// <returns></returns>
        private bool CheckAllNumberEmpty()
        {
            // Returns true only when the name is empty and no phone has a non-empty number; a
            // named contact always returns false.
            if (string.IsNullOrEmpty(PersonName))
            {
                foreach (PhoneInfo phn in this.Phones)
                {
                    if (!string.IsNullOrEmpty(phn.Number))
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// 检查sql语句中各字段之间是否用逗号隔开。
        /// </summary>
        /// <param name="fieldSql"></param>
        private void CheckfieldSqlEmpty(ref string fieldSql)
        {
            // Appends a separator only after an existing field, so clauses read "a='1',b='2'" with
            // no leading comma.
            if (!string.IsNullOrEmpty(fieldSql))
            {
                fieldSql += ",";
            }
        }
        /// <summary>
        /// 创建联系人的电话信息的更新sql语句。
        /// </summary>
        /// <param name="sqlList"></param>
        /// <returns></returns>
        private void BuildPhoneUpdateSqls(List<string> sqlList)
        {
            if (sqlList == null)
            {
                return;
            }
            string sql = string.Empty;
            foreach (PhoneInfo phone in this.Phones)
            {
                // New phones on an existing contact are inserted; all others get an update that is
                // empty when nothing changed.
                if (phone.Owner.State == State.Modified &&
                    phone.State == State.Added)
                { 
                    sql = this.BuildPhoneInsertSql(phone);
                }
                else
                {
                    sql = this.BuildPhoneUpdateSql(phone);
                }
                if (!string.IsNullOrEmpty(sql))
                {
                    sqlList.Add(sql);
                }
            }
        }
        /// <summary>
        /// 创建联系人的电话信息的添加sql语句
        /// </summary>
        /// <param name="phone"></param>
        /// <returns></returns>
        private string BuildPhoneInsertSql(PhoneInfo phone)
        {
            // type and isprimary are always inserted from the phone's current values, so no
            // "PhoneType" or "Isprimary" case is needed here.
            string nameStr = "person";
            int phoneType = (int)phone.PhoneType;
            int isPrimary = Convert.ToInt32(phone.Isprimary);
            // Example: Id 7, a number edit, a type that casts to 2 and a primary flag give "insert
            // into [phones] (person,number,number_key,type,isprimary)  values(7,'n','k',2,1)".
            string insertPhoneSql = "insert into [phones] ({0},type,isprimary)" +
            "  values({1}," + phoneType + "," + isPrimary + ")";
            string contStr = ""+this._personId+"";
            List<string> editList = phone.EditMembers;
            foreach (string str in editList)
            {
                switch (str)
                {
                    // The number and its key are added together, in the same order in both lists.
                    case "Number":
                        phone.Number = PriviZo.quaroVel.DataAccessBase.CheckUnlawful(phone.Number);
                        nameStr += ",number";
                        contStr += ",'" + phone.Number + "'";
                        nameStr += ",number_key";
                        contStr += ",'" + phone.NumberKey + "'";
                        break;
                    case "Label":
                        // A label is skipped when the phone has no number, even for a custom type.
                        if (String.IsNullOrEmpty(phone.Number))
                        { 
                            continue;
                        }
                        // Non-custom types never store a label.
                        if (phone.PhoneType != PhoneType.CustomTel)
                        {
                            continue;
                        }
                        nameStr += ",label";
                        phone.Label = PriviZo.quaroVel.DataAccessBase.CheckUnlawful(phone.Label);
                        contStr += ",'" + phone.Label + "'";
                        break;
                    default:
                        break;
                }
            }
            return String.Format(insertPhoneSql, nameStr, contStr);
        }
        /// <summary>
        /// 创建联系人的电话信息的添加sql语句
        /// </summary>
        /// <param name="sqlList"></param>
        /// <returns></returns>
        private void BuildPhoneInsertSqls(List<string> sqlList)
        {
            if (sqlList ==null)
            {
                return ;
            }
            string sql =string.Empty;
            // Used for new contacts, where each phone is inserted whatever its own state.
            foreach (PhoneInfo phone in this.Phones)
            {
                sql = BuildPhoneInsertSql(phone);
                if (!string.IsNullOrEmpty(sql))
                {
                    sqlList.Add(sql);
                }
            }
        }
		/// <summary>
		/// 将图象转为Base64字符串。
		/// </summary>
		/// <param name="image"></param>
		/// <returns></returns>
		public string ConvertImageToBase64(Image image)
		{
			// The image is encoded as BMP before being converted to Base64, so the text holds a
			// bitmap whatever the source format.
			MemoryStream stream = new MemoryStream();
			image.Save(stream,System.Drawing.Imaging.ImageFormat.Bmp);
			// MemoryStream.ToArray still returns the written bytes after Close, so the order here
			// works.
			stream.Close();	
			return Convert.ToBase64String(stream.ToArray());	
		}
        /// <summary>
        /// 恢复联系人的状态为Unchanged。
        /// </summary>
        public void ResetState()
        {
            // Once State is Unchanged, GetSqlByState builds nothing and setters stop recording
            // until State changes again.
            this.State = State.Unchanged;
            // Clearing the list stops later builds from writing the same columns again; the child
            // collections reset their own states and edit lists.
            this.editMemberList.Clear();
            this.Phones.ResetState();
            this.OtherContMeths.ResetState();
            this.OrgInfos.ResetState();
        }
        /// <summary>
        /// 检查数据的合法性。
        /// </summary>
        public bool CheckLegality()
        {
            // A named contact is always legal; an unnamed one is legal if any phone number,
            // contact method text or organization name is non-empty.
            bool isLegality = false;
            if (string.IsNullOrEmpty(this.PersonName))
            {
                foreach (PhoneInfo phn in this.Phones)
                {
                    if (!string.IsNullOrEmpty(phn.Number))
                    {
                        isLegality = true;
                        break;
                    }
                }
                if (!isLegality)
                {
                    foreach (OtherContMethInfo om in this.OtherContMeths)
                    {
                       
                        if(!string.IsNullOrEmpty(om.ContMethName))
                        {
                            isLegality = true;
                            break;
                        }
                    }
                }
                if (!isLegality)
                {
                    foreach (OrganizationsInfo org in this.OrgInfos)
                    {

                        if (!string.IsNullOrEmpty(org.OrgName))
                        {
                            isLegality = true;
                            break;
                        }
                    }
                }
            }
            else
            {
                // Example: an empty name, no phone numbers and one organization named c still
                // returns true through the organization loop.
                isLegality = true;
            }
            return isLegality;
        }
	}
}
