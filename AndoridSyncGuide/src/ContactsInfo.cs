/*
 * Builds a Contacts collection keyed by person id from four DataTables: people, phones, other
 * contact methods and organizations. The caller assigns the tables and ContactsGroupId through the
 * properties, then calls GetPeopleInfos. That method clears the collection and walks the people
 * rows, creating one PeopleInfo for each new person id. For each new person it fills phones, other
 * contact methods and organizations by filtering the matching table on personId. Later rows for a
 * person already seen can only change that person's group fields. A child table left null is
 * skipped, and a null or empty people table yields an empty collection.
 */
using System;
using System.Data;
namespace AndoridSyncGuide
{
	/// <summary>
	/// 存储手机联系人信息
	/// </summary>
	public class ContactsInfo
	{
		private DataTable orgTable;
		private DataTable peopleTable;
		private DataTable phonesTable;
		private DataTable contMethTable;
		private Contacts _contacts;
		/// <summary>
		/// Written into AllGroupId of each new person; later rows for a known person whose GroupId
		/// equals this value do not change that person's group fields.
		/// </summary>
		private int contactsGroupId;
		public ContactsInfo()
		{
			// Created once; GetPeopleInfos clears and refills this same instance unless it is
			// replaced through the Contacts setter.
			_contacts = new Contacts();
		}
		public DataTable OrgTable
		{
			get { return orgTable; }
			set { orgTable = value; }
		}
		public DataTable PeopleTable
		{
			get { return peopleTable; }
			set { peopleTable = value; }
		}
		public DataTable PhonesTable
		{
			get { return phonesTable; }
			set { phonesTable = value; }
		}
		public DataTable ContMethTable
		{
			get { return contMethTable; }
			set { contMethTable = value; }
		}
		public Contacts Contacts
		{
			get { return _contacts; }
			set { _contacts = value; }
		}
		public int ContactsGroupId
		{
			get { return contactsGroupId; }
			set { contactsGroupId = value; }
		}
		public Contacts GetPeopleInfos()
		{
			// Cleared first so repeated calls rebuild the collection rather than add duplicates.
			_contacts.Clear();
			if (peopleTable != null)
			{
				int rowCount = peopleTable.Rows.Count;
				if (rowCount > 0)
				{
					DataRow dataRow;
					int personId;
					// Columns are resolved once by name outside the loop, so each row is read by
					// column object rather than by a name lookup.
					DataColumn PersonIdColumn = peopleTable.Columns["PersonId"];
					DataColumn PersonNameColumn = peopleTable.Columns["PersonName"];
					DataColumn NotesColumn = peopleTable.Columns["Notes"];
					DataColumn PersonIconColumn = peopleTable.Columns["PersonIcon"];
					DataColumn GroupIdColumn = peopleTable.Columns["GroupId"];
					DataColumn PhotoIdColumn = peopleTable.Columns["PhotoId"];
					DataColumn GroupMemIdColumn = peopleTable.Columns["GroupMemId"];
					DataColumn IsVoicEmailColumn = peopleTable.Columns["IsVoicEmail"];
					DataColumn StarredColumn = peopleTable.Columns["Starred"];
					DataColumn GroupNameColumn = peopleTable.Columns["GroupName"];
					PeopleInfo peopInfo;
					for (int i = 0; i < rowCount; i++)
					{
						dataRow = peopleTable.Rows[i];
						personId = Convert.ToInt32(dataRow[PersonIdColumn]);
						// A person id can occur in several rows; only the first creates the entry
						// and loads its details. Example with ContactsGroupId 1: rows (5, group 1)
						// then (5, group 3) leave person 5 with GroupId 3.
						if (_contacts.ContainsKey(personId))
						{
							peopInfo = _contacts[personId];
							if (!Convert.IsDBNull(dataRow[GroupIdColumn]))
							{
								int groupid = Convert.ToInt32(dataRow[GroupIdColumn]);
								// The group named by ContactsGroupId never replaces a group
								// already set; any other group from a later row overwrites it.
								if (groupid != contactsGroupId)
								{
									peopInfo.GroupId = groupid;
									if (!Convert.IsDBNull(dataRow[GroupNameColumn]))
										peopInfo.GroupName = Convert.ToString(dataRow[GroupNameColumn]);
									if (!Convert.IsDBNull(dataRow[GroupMemIdColumn]))
										peopInfo.GroupMemId = Convert.ToInt32(dataRow[GroupMemIdColumn]);
								}
							}
						}
						else
						{
							peopInfo = new PeopleInfo();
							peopInfo.AllGroupId = contactsGroupId;
							_contacts.Add(personId, peopInfo);
							peopInfo.PersonId = personId;
							// Convert.ToString turns a DBNull name or notes value into an empty
							// string, so these two need no null check.
							peopInfo.PersonName = Convert.ToString(dataRow[PersonNameColumn]);
							peopInfo.Notes = Convert.ToString(dataRow[NotesColumn]);
							if (!Convert.IsDBNull(dataRow[GroupIdColumn]))
								peopInfo.GroupId = Convert.ToInt32(dataRow[GroupIdColumn]);
							if (!Convert.IsDBNull(dataRow[GroupNameColumn]))
								peopInfo.GroupName = Convert.ToString(dataRow[GroupNameColumn]);
							if (!Convert.IsDBNull(dataRow[GroupMemIdColumn]))
								peopInfo.GroupMemId = Convert.ToInt32(dataRow[GroupMemIdColumn]);
							if (!Convert.IsDBNull(dataRow[IsVoicEmailColumn]))
								peopInfo.IsVoicEmail = Convert.ToBoolean(dataRow[IsVoicEmailColumn]);
							if (!Convert.IsDBNull(dataRow[PhotoIdColumn]))
								peopInfo.Photo.PhotoId = Convert.ToInt32(dataRow[PhotoIdColumn]);
							peopInfo.Photo.PersonId = personId;
							// Starred has no DBNull check, unlike the group, voicemail and photo
							// columns, so a null value here makes Convert.ToBoolean throw.
							peopInfo.IsStarred = Convert.ToBoolean(dataRow[StarredColumn]);
							// The as cast passes null when the cell is DBNull or does not hold a
							// byte array.
							peopInfo.SetPersonIcon((dataRow[PersonIconColumn] as byte[]));
							// Child details are loaded only when the person is first created, so a
							// person spread over several people rows gets one copy of each phone,
							// method and organization.
							BuildPhoneInfo(peopInfo);
							BuildOtherContMethInfo(peopInfo);
							BuildOrgInfo(peopInfo);
						}
					}
				}
			}
			return _contacts;
		}
		/// <summary>
		/// Adds one OtherContMethInfo to the person for each contMethTable row whose personId
		/// matches, in DataView order.
		/// </summary>
		private void BuildOtherContMethInfo(PeopleInfo peopInfo)
		{
			if ((peopInfo != null) && (contMethTable != null))
			{
				int rowCount = contMethTable.Rows.Count;
				if (rowCount > 0)
				{
					DataColumn contMethIdColumn = contMethTable.Columns["contMethId"];
					DataColumn contMethkindColumn = contMethTable.Columns["contMethkind"];
					DataColumn contMethNameColumn = contMethTable.Columns["contMethName"];
					DataColumn captionTypeColumn = contMethTable.Columns["captionType"];
					DataColumn labelColumn = contMethTable.Columns["label"];
					DataColumn auxDataColumn = contMethTable.Columns["aux_data"];
					DataColumn isprimaryColumn = contMethTable.Columns["isprimary"];
					int personid = peopInfo.PersonId;
					// A new filtered view is built per person, so the whole table is scanned once
					// for each person.
					DataView dv = new DataView(contMethTable);
					dv.RowFilter = BuildPersonIdFilter(personid);
					int tempRowCount = dv.Count;
					if (tempRowCount > 0)
					{
						OtherContMethInfo otherContMethInfo;
						for (int i = 0; i < tempRowCount; i++)
						{
							otherContMethInfo = new OtherContMethInfo(peopInfo);
							otherContMethInfo.ContMethId = Convert.ToInt32(dv[i].Row[contMethIdColumn]);
							otherContMethInfo.ContMethName = Convert.ToString(dv[i].Row[contMethNameColumn]);
							// The enum cast accepts any integer, including values with no named
							// member.
							otherContMethInfo.ContMethkind = (ContMethkind)Convert.ToInt32(dv[i].Row[contMethkindColumn]);
							// IM rows take their caption from the aux_data text rather than the
							// captionType column. For example, "pre:4" gives QQ, while an
							// unmatched value such as an empty string leaves CaptionType as the
							// constructor set it.
							if (otherContMethInfo.ContMethkind == ContMethkind.IM)
							{
								string imAdress = Convert.ToString(dv[i].Row[auxDataColumn]);
								switch (imAdress)
								{
									case "pre:0":
										otherContMethInfo.CaptionType = CaptionType.Home;
										break;
									case "pre:1":
										otherContMethInfo.CaptionType = CaptionType.Work;
										break;
									case "pre:2":
										otherContMethInfo.CaptionType = CaptionType.Other;
										break;
									case "pre:3":
										otherContMethInfo.CaptionType = CaptionType.Skype;
										break;
									case "pre:4":
										otherContMethInfo.CaptionType = CaptionType.QQ;
										break;
									case "pre:5":
										otherContMethInfo.CaptionType = CaptionType.GooleTalk;
										break;
									case "pre:6":
										otherContMethInfo.CaptionType = CaptionType.ICQ;
										break;
									case "pre:7":
										otherContMethInfo.CaptionType = CaptionType.Jabber;
										break;
									default:
										break;
								}
							}
							else
								otherContMethInfo.CaptionType = (CaptionType)Convert.ToInt32(dv[i].Row[captionTypeColumn]);
							otherContMethInfo.Label = Convert.ToString(dv[i].Row[labelColumn]);
							otherContMethInfo.Isprimary = Convert.ToBoolean(dv[i].Row[isprimaryColumn]);
							peopInfo.OtherContMeths.Add(otherContMethInfo);
						}
					}
				}
			}
		}
		/// <summary>
		/// Adds one OrganizationsInfo per orgTable row matching the person id, in the same
		/// filtered-view pattern as the other builders.
		/// </summary>
		private void BuildOrgInfo(PeopleInfo peopInfo)
		{
			if ((peopInfo != null) && (orgTable != null))
			{
				int rowCount = orgTable.Rows.Count;
				if (rowCount > 0)
				{
					DataColumn orgIdColumn = orgTable.Columns["orgId"];
					DataColumn orgNameColumn = orgTable.Columns["OrgName"];
					DataColumn positionColumn = orgTable.Columns["position"];
					DataColumn captionTypeColumn = orgTable.Columns["OrgCaptionType"];
					DataColumn labelColumn = orgTable.Columns["label"];
					DataColumn isprimaryColumn = orgTable.Columns["isprimary"];

					int personid = peopInfo.PersonId;
					DataView dv = new DataView(orgTable);
					dv.RowFilter = BuildPersonIdFilter(personid);
					int tempRowCount = dv.Count;
					if (tempRowCount > 0)
					{
						OrganizationsInfo orgInfo;
						for (int i = 0; i < tempRowCount; i++)
						{
							orgInfo = new OrganizationsInfo(peopInfo);
							orgInfo.OrgId = Convert.ToInt32(dv[i].Row[orgIdColumn]);
							orgInfo.OrgName = Convert.ToString(dv[i].Row[orgNameColumn]);
							orgInfo.Position = Convert.ToString(dv[i].Row[positionColumn]);
							// Read from the OrgCaptionType column and cast to the OrgCaptionType
							// enum, not the CaptionType used by other contact methods.
							orgInfo.CaptionType = (OrgCaptionType)Convert.ToInt32(dv[i].Row[captionTypeColumn]);
							orgInfo.Label = Convert.ToString(dv[i].Row[labelColumn]);
							orgInfo.Isprimary = Convert.ToBoolean(dv[i].Row[isprimaryColumn]);
							peopInfo.OrgInfos.Add(orgInfo);
						}
					}
				}
			}
		}
		/// <summary>
		/// Adds one PhoneInfo per phonesTable row matching the person id. Its columns are resolved
		/// before the row-count check, unlike the other two builders.
		/// </summary>
		private void BuildPhoneInfo(PeopleInfo peopInfo)
		{
			if ((peopInfo != null) && (phonesTable != null))
			{
				int rowCount = phonesTable.Rows.Count;
				DataColumn phoneIdColumn = phonesTable.Columns["phoneId"];
				DataColumn phoneTypeColumn = phonesTable.Columns["phoneType"];
				DataColumn numberColumn = phonesTable.Columns["number"];
				DataColumn labelColumn = phonesTable.Columns["label"];
				DataColumn isprimaryColumn = phonesTable.Columns["isprimary"];
				if (rowCount > 0)
				{
					int personid = peopInfo.PersonId;
					DataView dv = new DataView(phonesTable);
					dv.RowFilter = BuildPersonIdFilter(personid);
					int tempRowCount = dv.Count;
					if (tempRowCount > 0)
					{
						PhoneInfo phoneInfo;
						for (int i = 0; i < tempRowCount; i++)
						{
							phoneInfo = new PhoneInfo(peopInfo);
							phoneInfo.PhoneId = Convert.ToInt32(dv[i].Row[phoneIdColumn]);
							phoneInfo.PhoneType = (PhoneType)Convert.ToInt32(dv[i].Row[phoneTypeColumn]);
							phoneInfo.Number = Convert.ToString(dv[i].Row[numberColumn]);
							phoneInfo.Label = Convert.ToString(dv[i].Row[labelColumn]);
							phoneInfo.Isprimary = Convert.ToBoolean(dv[i].Row[isprimaryColumn]);
							peopInfo.Phones.Add(phoneInfo);
						}
					}
				}
			}
		}
		/// <summary>
		/// Gives a DataView row filter such as "personId=42" for id 42, so each child table needs a
		/// personId column.
		/// </summary>
		private string BuildPersonIdFilter(int personId)
		{
			return "personId=" + personId;
		}
	}
}
