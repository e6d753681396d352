/*
 * Edits and deletes contacts in an address-book SQLite store and reads them back as phone lists,
 * counts and name lookups. EditPerson rewrites the ABPerson row, replaces every ABMultiValue row
 * of the contact along with its label, address-entry and last-four side rows, and resets its group
 * memberships, all inside one transaction on the given connection; photos are written afterwards
 * through a second connection. The read methods query the addressBookConn field and use the
 * ALL_GROUPID and NONE_GROUPID sentinels to choose between every contact, ungrouped contacts or
 * one group. They fold the one-row-per-phone join results into one entry per contact, building
 * names first-first or last-first with CompositeNameFallback as a fallback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SQLite;
using System.Data.Common;

using PriviZo.Mobile.iPhone.SMS;
using PriviZo.SDK.Utility;
using AndoridSyncGuide;

namespace PriviZo.Mobile.iPhone
{
    /// <summary>
    /// 数据库操作类
    /// </summary>
    ///
    public sealed partial class AddressBookDB : IDisposable
    {
        #region 默认参数定义,所有定义全部调用默认的值
        /// <summary>
        /// 接口方法中用于代表所有分组ID
        /// </summary>
        private const int ALL_GROUPID = -1;

        /// <summary>
        /// 接口方法中用于代表没有分组的联系人分组ID
        /// </summary>
        private const int NONE_GROUPID = -2;
        #endregion

        /// <summary>
        /// 编辑联系人,调度信息随之编辑
        /// </summary>
        /// <param name="person"></param>
        /// <param name="conn"></param>
        /// <returns></returns>
        public bool EditPerson(ContactPerson person, SQLiteConnection conn, SQLiteConnection imgConn)
        {
            // With no connection nothing is written and the edit reports failure before any
            // transaction is started.
            if (conn == null)
                return false;
            // Called before the SET clauses are built, so the IsNoname and ToString calls at the
            // CompositeNameFallback step see the updated object.
            person.MakeCompositeNameFallback();
            // Every statement below runs on conn and so shares this transaction; an exception
            // anywhere before Commit rolls all of them back, including the deletes of the old
            // multi-values and group memberships.
            SQLiteTransaction mTran = conn.BeginTransaction();
            try
            {
                string strSQL = string.Empty;
                // The UPDATE is assembled as text: each field gets either a quoted value passed
                // through SQLiteClass.ReplaceSQL or an explicit null, so clearing a field in the
                // object clears it in the row instead of keeping the old value. Every clause ends
                // with a comma because ModificationDate is always appended last.
                strSQL = "Update ABPerson Set ";

                int modify = 0;

                // An empty string is stored as null, not as '', here and in each following text
                // column.
                if (!String.IsNullOrEmpty(person.FirstName))
                    strSQL += " First = '" + SQLiteClass.ReplaceSQL(person.FirstName) + "',";
                else
                    strSQL += " First = null,";

                if (!String.IsNullOrEmpty(person.LastName))
                    strSQL += " Last = '" + SQLiteClass.ReplaceSQL(person.LastName) + "',";
                else
                    strSQL += " Last = null,";

                if (!String.IsNullOrEmpty(person.MiddleName))
                    strSQL += " Middle = '" + SQLiteClass.ReplaceSQL(person.MiddleName) + "',";
                else
                    strSQL += " Middle = null,";

                if (!String.IsNullOrEmpty(person.FirstPhonetic))
                    strSQL += " FirstPhonetic = '" + SQLiteClass.ReplaceSQL(person.FirstPhonetic) + "',";
                else
                    strSQL += " FirstPhonetic = null,";

                if (!String.IsNullOrEmpty(person.LastPhonetic))
                    strSQL += " LastPhonetic = '" + SQLiteClass.ReplaceSQL(person.LastPhonetic) + "',";
                else
                    strSQL += " LastPhonetic = null,";

                if (!String.IsNullOrEmpty(person.MiddlePhonetic))
                    strSQL += " MiddlePhonetic = '" + SQLiteClass.ReplaceSQL(person.MiddlePhonetic) + "',";
                else
                    strSQL += " MiddlePhonetic = null,";

                if (!string.IsNullOrEmpty(person.Organization))
                    strSQL += " Organization = '" + SQLiteClass.ReplaceSQL(person.Organization) + "',";
                else
                    strSQL += " Organization = null,";

                if (!string.IsNullOrEmpty(person.Department))
                    strSQL += " Department = '" + SQLiteClass.ReplaceSQL(person.Department) + "',";
                else
                    strSQL += " Department = null,";

                if (!String.IsNullOrEmpty(person.Note))
                    strSQL += " Note = '" + SQLiteClass.ReplaceSQL(person.Note) + "',";
                else
                    strSQL += " Note = null,";

                if (!String.IsNullOrEmpty(person.JobTitle))
                    strSQL += "JobTitle = '" + SQLiteClass.ReplaceSQL(person.JobTitle) + "',";
                else
                    strSQL += " JobTitle = null,";

                if (!String.IsNullOrEmpty(person.NickName))
                    strSQL += " NickName = '" + SQLiteClass.ReplaceSQL(person.NickName) + "',";
                else
                    strSQL += " NickName = null,";

                if (!String.IsNullOrEmpty(person.Prefix))
                    strSQL += " Prefix = '" + SQLiteClass.ReplaceSQL(person.Prefix) + "',";
                else
                    strSQL += " Prefix = null,";

                if (!String.IsNullOrEmpty(person.Suffix))
                    strSQL += " Suffix = '" + SQLiteClass.ReplaceSQL(person.Suffix) + "',";
                else
                    strSQL += " Suffix = null,";

                // A missing birthday and a value equal to the fixed date in this comparison are
                // both written as null; any other date is converted with Common.GetPhoneTime and
                // stored as the quoted string form of the result.
                if (person.Birthday.HasValue && person.Birthday.Value.ToString("yyyy-MM-dd HH:mm:ss") != "4501-01-01 00:00:00")
                {
                    strSQL += " Birthday = '" + Common.GetPhoneTime(person.Birthday.Value).ToString() + "',";
                }
                else
                    strSQL += " Birthday = null,";

                // Only contacts that IsNoname reports as unnamed keep a CompositeNameFallback,
                // holding person.ToString(); for all others the column is cleared.
                if (person.IsNoname())
                    strSQL += " CompositeNameFallback = '" + SQLiteClass.ReplaceSQL(person.ToString()) + "',";
                else
                    strSQL += " CompositeNameFallback = null,";

                // The modification time is the current local time converted by Common.GetPhoneTime
                // and cast to int; as the last clause it carries no trailing comma before the
                // WHERE.
                modify = (int)Common.GetPhoneTime(DateTime.Now);
                strSQL += " ModificationDate = " + modify;
                // person.ID is the ABPerson ROWID; if no row has it the UPDATE changes nothing,
                // but the rest of the edit still runs against that ID.
                strSQL += " where ROWID = " + person.ID;

                ExecuteNonQuery(strSQL, conn);

                int abId = person.ID;
                // All multi-values of the contact are replaced, not merged. Entries are deleted
                // first because they are found through the ABMultiValue subquery; deleting the
                // ABMultiValue rows first would leave those entry rows unreachable by this
                // statement.
                ExecuteNonQuery("delete from ABMultiValueEntry where parent_id in (select UID from ABMultiValue where record_id = " + abId + ")", conn);
                ExecuteNonQuery("delete from ABMultiValue where record_id = " + abId, conn);

                #region 电话等资料
                // Each property with a non-null Value becomes one new ABMultiValue row; properties
                // with a null Value are dropped, since their old rows were already deleted above.
                if (person.PropertyList != null && person.PropertyList.Count > 0)
                {
                    foreach (PropertyDTO p in person.PropertyList)
                    {
                        if (p.Value != null)
                        {
                            // Ring tones skip label resolution entirely, so their p.Label is left
                            // untouched.
                            if (p.Property != PropertyTypes.RingTone)
                            {
                                // An empty LabelKey falls back to the fixed other-label string;
                                // the text is escaped once here and that escaped form is used in
                                // both the lookup and the insert.
                                string strLabel = p.LabelKey;
                                if (string.IsNullOrEmpty(strLabel))
                                    strLabel = "_$!<Other>!$_";
                                strLabel = SQLiteClass.ReplaceSQL(strLabel);

                                // Labels are stored once in ABMultiValueLabel and referenced by
                                // ROWID. A -1 from ExecuteAndGetId is treated as not found, so the
                                // label is inserted and its ROWID read back; if the insert adds no
                                // row, -1 is kept and written as the label.
                                int labelID = ExecuteAndGetId(string.Format("select ROWID from ABMultiValueLabel where value = '{0}'", strLabel), conn);
                                if (labelID == -1 && ExecuteNonQuery("Insert into ABMultiValueLabel Values('" + strLabel + "')", conn) > 0)
                                {
                                    labelID = ExecuteAndGetId("select ROWID from ABMultiValueLabel where value = '" + strLabel + "'", conn);
                                }
                                // The resolved id is written back onto the PropertyDTO, so the
                                // caller's object carries the label id after the edit.
                                p.Label = labelID;
                            }

                            // identifier numbers the values per contact and property: a -1 from
                            // the lookup starts at 0, otherwise the next value is one past the
                            // current maximum, e.g. existing identifiers 0 and 1 give 2.
                            int identifier = ExecuteAndGetId("SELECT MAX(identifier) FROM ABMultiValue where record_id = " + abId + " and property = " + (int)p.Property, conn);
                            if (identifier == -1)
                                identifier = 0;
                            else
                                identifier++;

                            string strABMultiValue = "INSERT INTO ABMultiValue(record_id,property,identifier,label,value) VALUES(";
                            strABMultiValue += abId + ",";
                            strABMultiValue += (int)p.Property + ",";
                            strABMultiValue += identifier + ",";
                            // Ring tones carry no label and get SQL null; every other property
                            // uses the label id resolved above.
                            if (p.Property != PropertyTypes.RingTone)
                                strABMultiValue += p.Label + ",";
                            else
                                strABMultiValue += " null ,";

                            // The stored value depends on the property: dates as GetPhoneTime of
                            // the parsed date, addresses as an empty string because their parts go
                            // into ABMultiValueEntry below, and everything else as its escaped
                            // ToString text.
                            if (p.Property == PropertyTypes.Date)
                            {
                                strABMultiValue += "'" + Common.GetPhoneTime(Convert.ToDateTime(p.Value)) + "')";
                            }
                            else if (p.Property == PropertyTypes.Address)
                            {
                                strABMultiValue += "'')";
                            }
                            else
                            {
                                strABMultiValue += "'" + SQLiteClass.ReplaceSQL(p.Value.ToString()) + "')";
                            }

                            // UID handling and the side rows run only when the insert reports an
                            // added row; otherwise the property is skipped without failing the
                            // edit.
                            if (ExecuteNonQuery(strABMultiValue, conn) > 0)
                            {
                                // The new row's UID is taken as the largest UID in ABMultiValue;
                                // it is stored on the DTO and used as the parent id for the
                                // address-entry and last-four rows.
                                int multiValueID = ExecuteAndGetId("SELECT MAX(UID) FROM ABMultiValue", conn);

                                if (multiValueID != -1)
                                {
                                    p.UID = multiValueID;

                                    if (p.Property == PropertyTypes.Address)
                                    {
                                        #region 地址属性特殊处理
                                        // A Value that is not an AddressDTO makes the cast throw;
                                        // that is caught, so the address row keeps its empty value
                                        // and gets no entries.
                                        AddressDTO addressvalue = null;
                                        try
                                        {
                                            addressvalue = (AddressDTO)p.Value;
                                        }
                                        catch
                                        {
                                            addressvalue = null;
                                        }

                                        if (addressvalue != null)
                                        {
                                            //增加address属性的相关的数据entry项纪录
                                            if (!string.IsNullOrEmpty(addressvalue.Street))
                                            {
                                                // Each non-empty address part becomes one
                                                // ABMultiValueEntry row of (parent UID, key ROWID,
                                                // escaped text). The key row for the part's name is
                                                // looked up in ABMultiValueEntryKey and inserted on
                                                // first use with the same -1 convention as labels;
                                                // City, ZIP, State, CountryCode and Country repeat
                                                // this pattern, and empty parts write nothing.
                                                int Street = ExecuteAndGetId("Select ROWID From ABMultiValueEntryKey Where value = 'Street'", conn);
                                                if (Street == -1 && ExecuteNonQuery("Insert into ABMultiValueEntryKey Values('Street')", conn) > 0)
                                                {
                                                    Street = ExecuteAndGetId("Select ROWID From ABMultiValueEntryKey Where value = 'Street'", conn);
                                                }
                                                ExecuteNonQuery("INSERT INTO ABMultiValueEntry VALUES(" + multiValueID + "," + Street + ",'" + SQLiteClass.ReplaceSQL(addressvalue.Street) + "')", conn);
                                            }

                                            if (!string.IsNullOrEmpty(addressvalue.City))
                                            {
                                                int City = ExecuteAndGetId("Select ROWID From ABMultiValueEntryKey Where value = 'City'", conn);
                                                if (City == -1 && ExecuteNonQuery("Insert into ABMultiValueEntryKey Values('City')", conn) > 0)
                                                {
                                                    City = ExecuteAndGetId("Select ROWID From ABMultiValueEntryKey Where value = 'City'", conn);
                                                }
                                                ExecuteNonQuery("INSERT INTO ABMultiValueEntry VALUES(" + multiValueID + "," + City + ",'" + SQLiteClass.ReplaceSQL(addressvalue.City) + "')", conn);
                                            }

                                            if (!string.IsNullOrEmpty(addressvalue.Zip))
                                            {
                                                int ZIP = ExecuteAndGetId("Select ROWID From ABMultiValueEntryKey Where value = 'ZIP'", conn);
                                                if (ZIP == -1 && ExecuteNonQuery("Insert into ABMultiValueEntryKey Values('ZIP')", conn) > 0)
                                                {
                                                    ZIP = ExecuteAndGetId("Select ROWID From ABMultiValueEntryKey Where value = 'ZIP'", conn);
                                                }
                                                ExecuteNonQuery("INSERT INTO ABMultiValueEntry VALUES(" + multiValueID + "," + ZIP + ",'" + SQLiteClass.ReplaceSQL(addressvalue.Zip) + "')", conn);
                                            }

                                            if (!string.IsNullOrEmpty(addressvalue.State))
                                            {
                                                int State = ExecuteAndGetId("Select ROWID From ABMultiValueEntryKey Where value = 'State'", conn);
                                                if (State == -1 && ExecuteNonQuery("Insert into ABMultiValueEntryKey Values('State')", conn) > 0)
                                                {
                                                    State = ExecuteAndGetId("Select ROWID From ABMultiValueEntryKey Where value = 'State'", conn);
                                                }
                                                ExecuteNonQuery("INSERT INTO ABMultiValueEntry VALUES(" + multiValueID + "," + State + ",'" + SQLiteClass.ReplaceSQL(addressvalue.State) + "')", conn);
                                            }

                                            if (!string.IsNullOrEmpty(addressvalue.CountryCode))
                                            {
                                                int CountryCode = ExecuteAndGetId("Select ROWID From ABMultiValueEntryKey Where value = 'CountryCode'", conn);
                                                if (CountryCode == -1 && ExecuteNonQuery("Insert into ABMultiValueEntryKey Values('CountryCode')", conn) > 0)
                                                {
                                                    CountryCode = ExecuteAndGetId("Select ROWID From ABMultiValueEntryKey Where value = 'CountryCode'", conn);
                                                }
                                                ExecuteNonQuery("INSERT INTO ABMultiValueEntry VALUES(" + multiValueID + "," + CountryCode + ",'" + SQLiteClass.ReplaceSQL(addressvalue.CountryCode) + "')", conn);
                                            }
                                            if (!string.IsNullOrEmpty(addressvalue.Country))
                                            {
                                                int Country = ExecuteAndGetId("Select ROWID From ABMultiValueEntryKey Where value = 'Country'", conn);
                                                if (Country == -1 && ExecuteNonQuery("Insert into ABMultiValueEntryKey Values('Country')", conn) > 0)
                                                {
                                                    Country = ExecuteAndGetId("Select ROWID From ABMultiValueEntryKey Where value = 'Country'", conn);
                                                }
                                                ExecuteNonQuery("INSERT INTO ABMultiValueEntry VALUES(" + multiValueID + "," + Country + ",'" + SQLiteClass.ReplaceSQL(addressvalue.Country) + "')", conn);
                                            }
                                        }
                                        #endregion
                                    }

                                    if (p.Property == PropertyTypes.PhoneNumber)
                                    {
                                        //增加最后四位的号码
                                        String phonenumber = p.Value.ToString();
                                        // Numbers shorter than five characters are stored whole
                                        // and longer ones by their last four characters: "12345"
                                        // gives "2345", "1234" stays "1234". The text used is the
                                        // raw property value, not a formatted number.
                                        String numberLastFour = phonenumber.Length < 5 ? phonenumber : phonenumber.Substring(phonenumber.Length - 4, 4);
                                        String sql = "INSERT INTO ABPhoneLastFour VALUES(" + multiValueID + ",'" + SQLiteClass.ReplaceSQL(numberLastFour) + "')";
                                        ExecuteNonQuery(sql, conn);
                                    }
                                }
                            }
                        }
                    }
                }
                #endregion

                //增加或修改分组关系
                // The old memberships go first, so the contact ends up in GroupName's groups
                // only (in none when GroupName is empty). GroupName lists several groups the way
                // GetPersonDTOList joins them, separated by commas.
                using (SQLiteCommand cmd = new SQLiteCommand("DELETE FROM ABGroupMembers WHERE member_type = 0 AND member_id = @id", conn))
                {
                    cmd.Parameters.AddWithValue("@id", abId);
                    cmd.ExecuteNonQuery();
                }
                // A null GroupName is treated as empty and empty pieces from repeated commas are
                // dropped, so "Family,,Work" yields two groups. Pieces are not trimmed, so
                // "Family, Work" looks for a group named " Work".
                foreach (string name in (person.GroupName ?? string.Empty).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string groupName = SQLiteClass.ReplaceSQL(name);
                    int recordID = -1;
                    // A missing group is created by name before membership is added; an existing
                    // one is reused through its ROWID.
                    if (!CheckHasData("select * from ABGroup where name = '" + groupName + "'", conn))
                    {
                        string strSql = "insert into ABGroup(name) values( '" + groupName + "')";
                        //2.0及以上版本需要指定分组的StoreID
                        if (iphone.VersionNumber >= 200)
                        {
                            strSql = "insert into ABGroup(name,StoreID) values( '" + groupName + "',0)";
                        }

                        if (ExecuteNonQuery(strSql, conn) > 0)
                        {
                            // The ROWID is read back by name after the insert; if the insert
                            // reports no row, recordID stays -1.
                            recordID = ExecuteAndGetId("select ROWID from ABGroup where name = '" + groupName + "'", conn);
                        }
                    }
                    else
                    {
                        recordID = ExecuteAndGetId("select ROWID from ABGroup where name = '" + groupName + "'", conn);
                    }

                    // If the group could not be created or found, membership is skipped without
                    // failing the edit.
                    if (recordID != -1)
                    {
                        // member_type 0 matches the type used by the delete above, so a later edit
                        // removes exactly these rows again.
                        string memberSQL = "INSERT INTO ABGroupMembers(group_id,member_type,member_id) Values(" + recordID + ",0," + abId + ")";
                        ExecuteNonQuery(memberSQL, conn);
                    }
                }

                // Only the database rows are covered by the transaction; the photo work below
                // happens after the commit, on imgConn.
                mTran.Commit();

                // Photo errors are swallowed, so once the commit has happened EditPerson returns
                // true even if some or all photo writes fail. Old photo data is removed first,
                // then up to three versions are written, each tagged with its PhotoFormats value;
                // the medium and thumbnail ones are passed PNG, the original uses UpdatePhoto's
                // own default.
                try
                {
                    //先删除掉原来图片的数据
                    Image.DeletePhoto(abId, imgConn);

                    //添加缩略后的中图
                    if (person.Photo != null)
                    {
                        person.Photo.Format = PhotoFormats.MEDIUM;
                        Image.UpdatePhoto(abId, person.Photo, imgConn, System.Drawing.Imaging.ImageFormat.Png);
                    }

                    //添加原始图片
                    if (person.Photo_Src != null)
                    {
                        person.Photo_Src.Format = PhotoFormats.ORIGINAL;
                        Image.UpdatePhoto(abId, person.Photo_Src, imgConn);
                    }

                    //添加缩略图图片
                    if (person.Photo_Thumbnail != null)
                    {
                        person.Photo_Thumbnail.Format = PhotoFormats.THUMBNAIL;
                        Image.UpdatePhoto(abId, person.Photo_Thumbnail, imgConn, System.Drawing.Imaging.ImageFormat.Png);
                    }
                }
                catch { }

                return true;
            }
            catch
            {
                // Any exception before Commit, including one thrown while building SQL from the
                // person, ends here; the rollback undoes the update and the deletes too, and false
                // is returned.
                mTran.Rollback();
                return false;
            }
        }

        /// <summary>
        /// 删除联系人，调度信息随之删除
        /// </summary>
        /// <param name="person"></param>
        /// <returns></returns>
        public bool DeletePerson(ContactPerson person)
        {
            // Uses the instance's addressBookConn and passes null as the image connection.
            return DeletePerson(person, this.addressBookConn, null);
        }
        /// <summary>
        /// 删除联系人，调度信息随之删除
        /// </summary>
        /// <param name="person"></param>
        /// <param name="conn"></param>
        /// <returns></returns>
        public bool DeletePerson(ContactPerson person, SQLiteConnection conn, SQLiteConnection imgConn)
        {
            // A null connection returns false before anything is deleted, photos included.
            if (conn == null)
                return false;

            // The photo removal runs whatever DeleteABPerson returned, and only DeleteABPerson's
            // result decides the return value.
            bool isok = DeleteABPerson(person.ID, conn);
            Image.DeletePhoto(person.ID, imgConn);

            return isok;
        }

        /// <summary>
        /// 通过第几个组ID和搜索关键字获取联系人电话简单列表
        /// </summary>
        /// <param name="groupId"></param>
        /// <param name="searchKey"></param>
        /// <param name="Filter"></param>
        /// <param name="orderbyFirstSort"></param>
        /// <param name="numfilter"></param>
        /// <returns></returns>
        public DataTable GetPersonWithPhoneNum(int groupId, string searchKey, string Filter, bool orderbyFirstSort, bool numfilter)
        {
            // The result holds one row per contact keyed by ROWID, with one column for each of
            // four phone labels; a number with any other label is not shown.
            DataColumn[] keyColumns = new DataColumn[1];
            DataTable phonenumbers = new DataTable("PersonWithPhoneNum");
            keyColumns[0] = phonenumbers.Columns.Add("ROWID", typeof(int));
            phonenumbers.Columns.Add("Name", typeof(string));
            phonenumbers.Columns.Add("Mobile", typeof(string));
            phonenumbers.Columns.Add("Home", typeof(string));
            phonenumbers.Columns.Add("Work", typeof(string));
            phonenumbers.Columns.Add("Main", typeof(string));
            phonenumbers.PrimaryKey = keyColumns;

            // Label ids are resolved before querying so that each joined phone row can be put in a
            // column by comparing its integer Label.
            int mobileLabel = InsertLabel("_$!<Mobile>!$_");
            int homeLabel = InsertLabel("_$!<Home>!$_");
            int workLabel = InsertLabel("_$!<Work>!$_");
            int mainLabel = InsertLabel("_$!<Main>!$_");
           
            //防止搜索关键字为空
            if (searchKey == null)
                searchKey = string.Empty;

            // strOrder is the column name used by the letter filter and the ORDER BY;
            // string.Format puts it in place of {1}.
            string strOrder = "lastsort";
            if (orderbyFirstSort)
                strOrder = "firstsort";

            string strErrMessage = string.Empty;

            string strSql = string.Empty;

            // The query is a format template: {0} is the group id and {1} the sort column, both
            // filled in once the filter has been appended. The all-groups form ends in WHERE 1=1
            // so that AND clauses can always follow.
            if (groupId == ALL_GROUPID)
            {
                strSql = @"SELECT ROWID,Last,Middle,First,CompositeNameFallback From ABPerson WHERE 1=1 ";
            }
            else if (groupId == NONE_GROUPID)
            {
                strSql = @"SELECT ROWID,Last,Middle,First,CompositeNameFallback From ABPerson WHERE ROWID NOT IN (SELECT member_id FROM ABGroupMembers)";
            }
            else
            {
                strSql = @"SELECT ROWID,Last,Middle,First,CompositeNameFallback From ABPerson WHERE ROWID IN (SELECT member_id FROM ABGroupMembers WHERE group_Id = {0})";
            }

            #region 字母过滤
            if (!string.IsNullOrEmpty(Filter))
            {
                // "~" matches sort keys starting with "~" or with a digit, plus empty or null
                // ones.
                if (Filter == "~")
                {
                    strSql += " AND ({1} like '" + Filter + "%' OR {1} = '' OR {1} is null OR {1} like '0%' OR {1} like '1%' OR {1} like '2%' OR {1} like '3%' OR {1} like '4%' OR {1} like '5%' OR {1} like '6%' OR {1} like '7%' OR {1} like '8%' OR {1} like '9%' ) ";
                }
                else
                {
                    // Any other filter matches sort keys starting with it, plus empty or null
                    // ones, so unnamed contacts show under every letter. Braces are doubled so
                    // string.Format keeps them literal; "B" with lastsort gives lastsort like 'B%'
                    // OR lastsort = '' OR lastsort is null.
                    strSql += " AND ({1} like '" + SQLiteClass.ReplaceSQL(Filter).Replace("{", "{{").Replace("}", "}}") + "%' OR {1} = '' OR {1} is null) ";
                }
            }
            #endregion

            strSql += " ORDER BY {1}";

            strSql = string.Format(strSql, groupId, strOrder);

            string strProperty = string.Format("( Select * from [abmultivalue] where property = {0})", (int)PropertyTypes.PhoneNumber);
            // Wrapping the contact query and left-joining the phone-number multi-values gives one
            // row per phone number, and a single row with null Property, Label and Value for a
            // contact with none.
            strSql = string.Format("SELECT A.*,B.Property AS Property,B.Label AS Label,B.Value As Value FROM ({0}) AS A LEFT join {1} AS B ON A.ROWID = B.record_id", strSql, strProperty);

            try
            {
                // Any exception in the query or in the loop is swallowed, and the table as built
                // so far is returned, possibly empty.
                DataTable dtPerson = SQLiteClass.ExecuteSQL(strSql, this.addressBookConn, ref strErrMessage);

                //将电话号码同一人员的数据存放在个辞典由ID来对应
                var dicPersons = new Dictionary<int, DataRow>();

                if (dtPerson != null && dtPerson.Rows.Count > 0)
                {
                    int rowid = -1;
                    int label = -1;
                    string strName = string.Empty;
                    string strPhone = string.Empty;

                    foreach (DataRow dtPersonRow in dtPerson.Rows)
                    {
                        rowid = Convert.ToInt32(dtPersonRow["ROWID"]);

                        //如果字典中不包含该用户ID
                        if (!dicPersons.ContainsKey(rowid))
                        {
                            //将用户信息过滤出来写在用途新的行里面
                            DataRow pRow = phonenumbers.NewRow();

                            pRow["ROWID"] = rowid;

                            // Names come from GetName with the same order flag as the sort; an
                            // empty result falls back to CompositeNameFallback and then to "No
                            // Name".
                            strName = GetName(Convert.ToString(dtPersonRow["First"]), Convert.ToString(dtPersonRow["Middle"]), Convert.ToString(dtPersonRow["Last"]), orderbyFirstSort);
                            if (strName == string.Empty)
                            {
                                strName = Convert.ToString(dtPersonRow["CompositeNameFallback"]);
                                if (strName == string.Empty)
                                    strName = "No Name";
                            }
                            pRow["Name"] = strName;

                            strPhone = Convert.ToString(dtPersonRow["value"]);
                            strPhone = Common.PhoneNumberFormat(strPhone, numfilter);

                            phonenumbers.Rows.Add(pRow);
                            // The dictionary maps each ROWID to its output row, so later joined
                            // rows of the same contact add their numbers to that row instead of
                            // creating new ones.
                            dicPersons.Add(rowid, pRow);
                        }

                        // Only joined rows with a phone property, a label and a value are placed;
                        // the null row of a contact without phones leaves all four columns empty.
                        // When two numbers share a label, the one met later overwrites the earlier
                        // one.
                        if (dtPersonRow["property"] != System.DBNull.Value && Convert.ToInt32(dtPersonRow["property"]) == (int)PropertyTypes.PhoneNumber
                            && dtPersonRow["Label"] != System.DBNull.Value && dtPersonRow["value"] != System.DBNull.Value)
                        {
                            //将电话号码按照标签加到相应的列中
                            label = Convert.ToInt32(dtPersonRow["Label"]);
                            strPhone = GetValue(dtPersonRow["value"], string.Empty);
                            strPhone = Common.PhoneNumberFormat(strPhone, numfilter);

                            if (label == mobileLabel)
                            {
                                dicPersons[rowid]["Mobile"] = strPhone;
                            }
                            else if (label == homeLabel)
                            {
                                dicPersons[rowid]["Home"] = strPhone;
                            }
                            else if (label == workLabel)
                            {
                                dicPersons[rowid]["Work"] = strPhone;
                            }
                            else if (label == mainLabel)
                            {
                                dicPersons[rowid]["Main"] = strPhone;
                            }
                        }
                    }
                }
            }
            catch { }

            return phonenumbers;
        }
        /// <summary>
        /// 通过第几个组ID和搜索关键字获取联系人电话简单列表
        /// </summary>
        /// <param name="groupId"></param>
        /// <param name="searchType">1.按照简单姓名查询 2.按照电话号码查询</param>
        /// <param name="searchKey"></param>
        /// <param name="Filter"></param>
        /// <param name="orderbyFirstSort"></param>
        /// <param name="numfilter"></param>
        /// <returns></returns>
        public DataTable GetPersonWithPhoneNum(int groupId, int searchType, string searchKey, string Filter, bool orderbyFirstSort, bool numfilter)
        {
            // Builds the same four-label table as the overload above; the difference is the search
            // step, applied in SQL for searchType 1 and while reading rows for searchType 2.
            DataColumn[] keyColumns = new DataColumn[1];
            DataTable phonenumbers = new DataTable("PersonWithPhoneNum");
            keyColumns[0] = phonenumbers.Columns.Add("ROWID", typeof(int));
            phonenumbers.Columns.Add("Name", typeof(string));
            phonenumbers.Columns.Add("Mobile", typeof(string));
            phonenumbers.Columns.Add("Home", typeof(string));
            phonenumbers.Columns.Add("Work", typeof(string));
            phonenumbers.Columns.Add("Main", typeof(string));
            phonenumbers.PrimaryKey = keyColumns;

            int mobileLabel = InsertLabel("_$!<Mobile>!$_");
            int homeLabel = InsertLabel("_$!<Home>!$_");
            int workLabel = InsertLabel("_$!<Work>!$_");
            int mainLabel = InsertLabel("_$!<Main>!$_");

            //防止搜索关键字为空
            if (searchKey == null)
                searchKey = string.Empty;

            string strOrder = "lastsort";
            if (orderbyFirstSort)
                strOrder = "firstsort";

            string strErrMessage = string.Empty;

            string strSql = string.Empty;

            if (groupId == ALL_GROUPID)
            {
                strSql = @"SELECT ROWID,Last,Middle,First,CompositeNameFallback From ABPerson WHERE 1=1 ";
            }
            else if (groupId == NONE_GROUPID)
            {
                strSql = @"SELECT ROWID,Last,Middle,First,CompositeNameFallback From ABPerson WHERE ROWID NOT IN (SELECT member_id FROM ABGroupMembers)";
            }
            else
            {
                strSql = @"SELECT ROWID,Last,Middle,First,CompositeNameFallback From ABPerson WHERE ROWID IN (SELECT member_id FROM ABGroupMembers WHERE group_Id = {0})";
            }

            #region 字母过滤
            if (!String.IsNullOrEmpty(Filter))
            {
                if (Filter == "~")
                {
                    strSql += " AND ({1} like '" + Filter + "%' OR {1} = '' OR {1} is null OR {1} like '0%' OR {1} like '1%' OR {1} like '2%' OR {1} like '3%' OR {1} like '4%' OR {1} like '5%' OR {1} like '6%' OR {1} like '7%' OR {1} like '8%' OR {1} like '9%' ) ";
                }
                else
                {
                    strSql += " AND ({1} like '" + SQLiteClass.ReplaceSQL(Filter).Replace("{", "{{").Replace("}", "}}") + "%' OR {1} = '' OR {1} is null) ";
                }
            }
            #endregion

            #region 简单姓名查询
            // Name search: a contact matches when Last or First starts with the key, or the sort
            // column starts with its first character; key "Li" by last name gives Last like 'Li%'
            // OR First like 'Li%' OR lastsort like 'L%'. The non-empty check gives Substring(0, 1)
            // a character to take.
            if (!string.IsNullOrEmpty(searchKey) && searchType == 1)
            {
                string safeKey = SQLiteClass.ReplaceSQL(searchKey).Replace("{", "{{").Replace("}", "}}");
                string safeFirst = SQLiteClass.ReplaceSQL(searchKey.Substring(0, 1)).Replace("{", "{{").Replace("}", "}}");
                strSql += " AND (Last like '" + safeKey + "%' OR First like '" + safeKey + "%' OR {1} like '" + safeFirst + "%') ";
            }
            #endregion

            strSql += " ORDER BY {1}";

            // The search text is appended before this formatting, which is why its braces are
            // doubled like the filter's.
            strSql = string.Format(strSql, groupId, strOrder);

            string strProperty = string.Format("( Select * from [abmultivalue] where property = {0})", (int)PropertyTypes.PhoneNumber);
            strSql = string.Format("SELECT A.*,B.Property AS Property,B.Label AS Label,B.Value As Value FROM ({0}) AS A LEFT join {1} AS B ON A.ROWID = B.record_id", strSql, strProperty);

            try
            {
                DataTable dtPerson = SQLiteClass.ExecuteSQL(strSql, addressBookConn, ref strErrMessage);

                //将电话号码同一人员的数据存放在个辞典由ID来对应
                var dicPersons = new Dictionary<int, DataRow>();

                if (dtPerson != null && dtPerson.Rows.Count > 0)
                {
                    int rowid = -1;
                    int label = -1;
                    string strName = string.Empty;
                    string strPhone = string.Empty;

                    foreach (DataRow dtPersonRow in dtPerson.Rows)
                    {
                        rowid = Convert.ToInt32(dtPersonRow["ROWID"]);

                        //如果字典中不包含该用户ID
                        if (!dicPersons.ContainsKey(rowid))
                        {
                            //将用户信息过滤出来写在用途新的行里面
                            DataRow pRow = phonenumbers.NewRow();

                            pRow["ROWID"] = rowid;

                            strName = GetName(Convert.ToString(dtPersonRow["First"]), Convert.ToString(dtPersonRow["Middle"]), Convert.ToString(dtPersonRow["Last"]), orderbyFirstSort);
                            if (strName == string.Empty)
                            {
                                strName = Convert.ToString(dtPersonRow["CompositeNameFallback"]);
                                if (strName == string.Empty)
                                    strName = "No Name";
                            }
                            pRow["Name"] = strName;

                            // In a phone search, a contact is added when any of its joined phone
                            // rows contains the key, so all its rows are tested at its first row.
                            // Contacts with no phone are never listed.
                            if (searchType == 2 && !string.IsNullOrEmpty(searchKey))
                            {
                                bool found = false;
                                // Select returns every joined row of this contact from the query
                                // result. Each non-null number is formatted with the same
                                // numfilter as the displayed columns before the substring test, so
                                // the key must match the formatted text.
                                foreach (DataRow phoneRow in dtPerson.Select("ROWID = " + rowid))
                                {
                                    if (phoneRow["value"] == System.DBNull.Value)
                                        continue;

                                    strPhone = Convert.ToString(phoneRow["value"]);
                                    strPhone = Common.PhoneNumberFormat(strPhone, numfilter);

                                    if (strPhone.Contains(searchKey))
                                        found = true;
                                }
                                // continue also skips the label step below, so the dictionary is
                                // never indexed for a contact that was not added; its later rows
                                // repeat the test and are skipped the same way.
                                if (!found)
                                    continue;
                            }

                            phonenumbers.Rows.Add(pRow);
                            dicPersons.Add(rowid, pRow);
                        }

                        if (dtPersonRow["property"] != System.DBNull.Value && Convert.ToInt32(dtPersonRow["property"]) == (int)PropertyTypes.PhoneNumber
                            && dtPersonRow["Label"] != System.DBNull.Value && dtPersonRow["value"] != System.DBNull.Value)
                        {
                            //将电话号码按照标签加到相应的列中
                            label = Convert.ToInt32(dtPersonRow["Label"]);
                            strPhone = GetValue(dtPersonRow["value"], string.Empty);
                            strPhone = Common.PhoneNumberFormat(strPhone, numfilter);

                            if (label == mobileLabel)
                            {
                                dicPersons[rowid]["Mobile"] = strPhone;
                            }
                            else if (label == homeLabel)
                            {
                                dicPersons[rowid]["Home"] = strPhone;
                            }
                            else if (label == workLabel)
                            {
                                dicPersons[rowid]["Work"] = strPhone;
                            }
                            else if (label == mainLabel)
                            {
                                dicPersons[rowid]["Main"] = strPhone;
                            }
                        }
                    }
                }
            }
            catch { }

            return phonenumbers;
        }

        /// <summary>
        /// Joins the parts with single spaces in the chosen order and trims the ends; the middle
        /// name is included only when non-empty. First "Ann" and last "Lee" give "Lee Ann"
        /// last-first; only "Lee" gives "Lee"; all parts empty give "", which callers treat as no
        /// name.
        /// </summary>
        private string GetName(string first, string middle, string last, bool orderbyFirstSort)
        {
            if (string.IsNullOrEmpty(middle))
            {
                if (orderbyFirstSort)
                    return (first + " " + last).Trim();
                else
                    return (last + " " + first).Trim();
            }
            else
            {
                if (orderbyFirstSort)
                    return (first + " " + middle + " " + last).Trim();
                else
                    return (last + " " + middle + " " + first).Trim();
            }
        }

        /// <summary>
        /// Counts contacts with the same group scoping as the phone lists; any failure, such as a
        /// query error or a null reader, leaves the result at 0.
        /// </summary>
        public int GetContactCountByGroupId(int groupId)
        {
            int cnt = 0;
            string err = string.Empty;

            // The initial text equals the all-groups form; each branch below assigns the query
            // again in full.
            string strSql = @"SELECT Count(*) From ABPerson";
            if (groupId == ALL_GROUPID)
            {
                strSql = @"SELECT Count(*) From ABPerson";
            }
            else if (groupId == NONE_GROUPID)
            {
                strSql = @"SELECT Count(*) From ABPerson";
                strSql += " WHERE ROWID NOT IN (SELECT member_id FROM ABGroupMembers)";
            }
            else
            {
                strSql = @"SELECT Count(*) From ABPerson";
                strSql += " WHERE ROWID IN (SELECT member_id FROM ABGroupMembers WHERE group_Id = " + groupId + ")";
            }

            IDataReader reader = null;

            try
            {
                reader = SQLiteClass.ExecuteReader(strSql, this.addressBookConn, ref err);
                if (reader.Read())
                {
                    // Reads the single COUNT column, passing 0 as the default to GetValue.
                    cnt = GetValue(reader[0], 0);
                }
            }
            catch { }
            finally
            {
                // The reader is closed and disposed in finally, so it is released whether the read
                // succeeded, failed or returned no row.
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
            }

            return cnt;
        }

        /// <summary>
        /// 获取电话簿中电话号码和用户ID、用户的姓名
        /// </summary>
        /// <returns></returns>
        public DataTable GetPhoneNumbers()
        {
            // The WHERE on the joined table drops contacts without a row of property 3, so each
            // result row is one contact paired with one such value. Ordering is by First or Last
            // according to IsOrderbyFirstSort(), not by the sort-key columns also selected.
            string strSql = "SELECT ROWID,Last,Middle,First,FirstSort,LastSort,abmultivalue.value From ABPerson "
                          + "Left Join abmultivalue "
                          + "       On abperson.rowid=abmultivalue.record_id "
                          + "Where abmultivalue.property=3 "
                          + "ORDER BY " + (IsOrderbyFirstSort() ? "First" : "Last");

            return ExecuteQuery(strSql);
        }

        public Dictionary<string, string> GetABPersonNameWithPhoneNum()
        {
            // Defaults to no automatic filtering when the numbers are formatted.
            return GetABPersonNameWithPhoneNum(false);
        }

        /// <summary>
        /// 获取电话号码和用户名字之间的字典
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetABPersonNameWithPhoneNum(bool autoFilter)
        {
            // Keys are phone numbers after Common.PhoneNumberFormat with autoFilter, values are
            // contact names; a number shared by several contacts maps to a single name.
            Dictionary<string, string> list = new Dictionary<string, string>();

            // As with GetPhoneNumbers, the condition on B keeps only contacts that have property 3
            // values, one row per value.
            string strSql = @"SELECT A.Last,A.Middle,A.First,B.value From ABPerson A Left Join ABMultiValue B ON A.rowid = B.record_id where B.property = 3";
            string strErrMessage = string.Empty;

            DataTable dtPerson = SQLiteClass.ExecuteSQL(strSql, this.addressBookConn, ref strErrMessage);
            if (dtPerson != null && dtPerson.Rows.Count > 0)
            {
                string strPhone = string.Empty;
                string strFirst = string.Empty;
                string strMiddle = string.Empty;
                string strLast = string.Empty;
                string strName = string.Empty;
                //从后面往前一条条插入,这样可以保证最后更新的联系人来覆盖以前的数据
                for (int i = dtPerson.Rows.Count - 1; i >= 0; i--)
                {
                    strPhone = GetValue(dtPerson.Rows[i]["value"], string.Empty);
                    strPhone = Common.PhoneNumberFormat(strPhone, autoFilter);
                    strFirst = GetValue(dtPerson.Rows[i]["first"], string.Empty);
                    strMiddle = GetValue(dtPerson.Rows[i]["middle"], string.Empty);
                    strLast = GetValue(dtPerson.Rows[i]["last"], string.Empty);
                    // Name order follows the isSortByFirst field, not a parameter. The middle name
                    // gets its leading space only when present, so no double spaces appear: "Ann",
                    // "", "Lee" gives "Lee Ann" last-first.
                    if (isSortByFirst)
                    {
                        if (strMiddle != string.Empty)
                            strMiddle = " " + strMiddle;
                        strName = (strFirst + strMiddle + " " + strLast).Trim();
                    }
                    else
                    {
                        if (strMiddle != string.Empty)
                            strMiddle = " " + strMiddle;
                        strName = (strLast + strMiddle + " " + strFirst).Trim();
                    }

                    // Because the loop runs backwards and the first insert wins, a number found on
                    // rows 2 and 7 maps to the name from row 7.
                    if (!list.ContainsKey(strPhone))
                    {
                        list.Add(strPhone, strName);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Returns "" for an unknown ID or a failed query; CompositeNameFallback is used only when
        /// all three name parts are empty.
        /// </summary>
        public string GetPersonName(int personId)
        {
            string strFirst;
            string strMiddle;
            string strLast;
            string strName = string.Empty;

            string strErrMessage = string.Empty;

            // personId is an int, so only digits are appended to the query.
            string strSql = "SELECT Last,Middle,First,CompositeNameFallback From ABPerson Where ROWID =" + personId.ToString();
            DataTable dtPerson = SQLiteClass.ExecuteSQL(strSql, addressBookConn, ref strErrMessage);
            if (dtPerson != null && dtPerson.Rows.Count > 0)
            {
                strFirst = GetValue(dtPerson.Rows[0]["first"], string.Empty);
                strMiddle = GetValue(dtPerson.Rows[0]["middle"], string.Empty);
                strLast = GetValue(dtPerson.Rows[0]["last"], string.Empty);
                // Uses the same isSortByFirst ordering and middle-name spacing as
                // GetABPersonNameWithPhoneNum, so both methods produce matching names for a
                // contact.
                if (isSortByFirst)
                {
                    if (strMiddle != string.Empty)
                        strMiddle = " " + strMiddle;
                    strName = (strFirst + strMiddle + " " + strLast).Trim();
                }
                else
                {
                    if (strMiddle != string.Empty)
                        strMiddle = " " + strMiddle;
                    strName = (strLast + strMiddle + " " + strFirst).Trim();
                }
                if (strName == string.Empty)
                    strName = GetValue(dtPerson.Rows[0]["CompositeNameFallback"], string.Empty);
            }

            return strName;
        }
    }
}
