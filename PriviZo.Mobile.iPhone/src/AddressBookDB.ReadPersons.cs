/*
 * Creates the address-book SQLite schema and reads persons out of it into ContactPerson objects.
 * CreateDB_For_3X drops and rebuilds every table, then the triggers that keep sort-section counts
 * and dependent rows in step, then the indexes. The GetPersonDTO and GetPersonDTOList overloads
 * fill in defaults (addressBookConn, no image connection, no events) and end in one method. That
 * method runs a single joined query and folds its rows into one ContactPerson per ROWID, with
 * group names and properties. Address parts, label text and photos each take their own lookups per
 * row.
 */
namespace PriviZo.Mobile.iPhone
{
	using System.Data;
    using System.Drawing;
	using System;
	using System.Collections.Generic;
	using System.Text.RegularExpressions;
    using System.Data.SQLite;
    using PriviZo.SDK.Utility;
    using AndoridSyncGuide;
    using PriviZo.SDK.Platform.Siphon.Windows;
    using PriviZo.Mobile;

    public sealed partial class AddressBookDB : IDisposable
    {
        /// <summary>
        /// Rebuilds the schema on conn and reports success as a bool. A null connection returns
        /// false at once, and any exception from the three batches also returns false. Every table
        /// is dropped first, so whatever data these tables held on conn is gone after a successful
        /// call.
        /// </summary>
        private bool CreateDB_For_3X(SQLiteConnection conn)
        {
            if (conn == null)
                return false;

            // Each table is dropped and created again, so the batch can run on a fresh or an
            // existing file alike. FirstSortLanguageIndex and LastSortLanguageIndex default to
            // 2147483647, which is Int32.MaxValue, so a row inserted without an index gets the
            // largest possible value in those columns.
            string creatTableCMD = @"
					Drop Table IF EXISTS [ABGroup];
					CREATE TABLE ABGroup (ROWID INTEGER PRIMARY KEY AUTOINCREMENT, Name TEXT, ExternalIdentifier TEXT, StoreID INTEGER);

					Drop Table IF EXISTS [ABGroupChanges];
					CREATE TABLE ABGroupChanges (record INTEGER, type INTEGER, ExternalIdentifier TEXT, StoreID INTEGER);

					Drop Table IF EXISTS [ABGroupMembers];
					CREATE TABLE ABGroupMembers (UID INTEGER PRIMARY KEY, group_id INTEGER, member_type INTEGER, member_id INTEGER, UNIQUE(group_id, member_type, member_id));

					Drop Table IF EXISTS [ABMultiValue];
					CREATE TABLE ABMultiValue (UID INTEGER PRIMARY KEY, record_id INTEGER, property INTEGER, identifier INTEGER, label INTEGER, value TEXT);

					Drop Table IF EXISTS [ABMultiValueEntry];
					CREATE TABLE ABMultiValueEntry (parent_id INTEGER, key INTEGER, value TEXT, UNIQUE(parent_id, key));

					Drop Table IF EXISTS [ABMultiValueEntryKey];
					CREATE TABLE ABMultiValueEntryKey (value TEXT, UNIQUE(value));

					Drop Table IF EXISTS [ABMultiValueLabel];
					CREATE TABLE ABMultiValueLabel (value TEXT, UNIQUE(value));

					Drop Table IF EXISTS [ABPerson];
					CREATE TABLE ABPerson (ROWID INTEGER PRIMARY KEY AUTOINCREMENT, First TEXT, Last TEXT, Middle TEXT, FirstPhonetic TEXT, MiddlePhonetic TEXT, LastPhonetic TEXT, Organization TEXT, Department TEXT, Note TEXT, Kind INTEGER, Birthday TEXT, JobTitle TEXT, Nickname TEXT, Prefix TEXT, Suffix TEXT, FirstSort TEXT, LastSort TEXT, CreationDate INTEGER, ModificationDate INTEGER, CompositeNameFallback TEXT, ExternalIdentifier TEXT, StoreID INTEGER, DisplayName TEXT,ExternalRepresentation BLOB, FirstSortSection TEXT, LastSortSection TEXT, FirstSortLanguageIndex INTEGER DEFAULT 2147483647, LastSortLanguageIndex INTEGER DEFAULT 2147483647);

					Drop Table IF EXISTS [ABPersonChanges];
					CREATE TABLE ABPersonChanges (record INTEGER, type INTEGER, Image INTEGER, ExternalIdentifier TEXT, StoreID INTEGER);

					Drop Table IF EXISTS [ABPersonMultiValueDeletes];
					CREATE TABLE ABPersonMultiValueDeletes (record_id INTEGER, property_id INTEGER, identifier INTEGER);

					Drop Table IF EXISTS [ABPersonSearchKey];
					CREATE TABLE ABPersonSearchKey (person_id INTEGER, value BLOB, UNIQUE(person_id));

					Drop Table IF EXISTS [ABPhoneLastFour];
					CREATE TABLE ABPhoneLastFour (multivalue_id INTEGER PRIMARY KEY, value TEXT);

					Drop Table IF EXISTS [ABRecent];
					CREATE TABLE ABRecent(date INTEGER, name, property INTEGER, value);

					Drop Table IF EXISTS [ABStore];
					CREATE TABLE ABStore (ROWID INTEGER PRIMARY KEY AUTOINCREMENT, Name TEXT, ExternalIdentifier TEXT, Type INTEGER, ConstraintsPath TEXT, ExternalModificationTag TEXT, StoreInternalIdentifier TEXT, AccountIdentifier TEXT,Enabled INTEGER DEFAULT 1, UNIQUE(StoreInternalIdentifier));

					Drop Table IF EXISTS [FirstSortSectionCount];
					CREATE TABLE FirstSortSectionCount(LanguageIndex, Section TEXT, StoreID, number, UNIQUE(LanguageIndex, Section, StoreID));

					Drop Table IF EXISTS [LastSortSectionCount];
					CREATE TABLE LastSortSectionCount(LanguageIndex, Section TEXT, StoreID, number, UNIQUE(LanguageIndex, Section, StoreID));

					Drop Table IF EXISTS [_SqliteDatabaseProperties];
					Create TABLE [_SqliteDatabaseProperties](
					[key] TEXT
					,[value] TEXT
					, UNIQUE(key)
					);";


            // The section triggers keep one counter row per (LanguageIndex, Section, StoreID), and
            // a NULL section is counted under ''. Example: two inserts with section 'A', language
            // 0 and store 1 give number 1, then 2. One delete brings it to 1, and the second
            // delete brings it to 0, after which the row is removed. The update triggers take one
            // from the old bucket and add one to the new. They also remove rows whose number
            // became NULL, which happens when the old bucket had no counter row to subtract from.
            // The other two triggers remove search keys and last-four rows when their person or
            // multi-value row is deleted.
            string creatTriggerCMD = @"
                    Drop Trigger If Exists [DeleteSearchKey];
					CREATE TRIGGER DeleteSearchKey AFTER DELETE ON ABPerson BEGIN DELETE FROM ABPersonSearchKey WHERE person_id = OLD.ROWID; END;

					Drop Trigger If Exists [delete_phone_last_four];
					CREATE TRIGGER delete_phone_last_four AFTER DELETE ON ABMultiValue
					BEGIN
					DELETE FROM ABPhoneLastFour WHERE multivalue_id = OLD.UID;
					END;

					Drop Trigger If Exists [FirstSortSectionDelete];
					CREATE TRIGGER FirstSortSectionDelete AFTER DELETE ON ABPerson BEGIN INSERT OR REPLACE INTO FirstSortSectionCount VALUES(OLD.FirstSortLanguageIndex, IFNULL(OLD.FirstSortSection, ''), OLD.StoreID, (SELECT number from FirstSortSectionCount WHERE LanguageIndex = OLD.FirstSortLanguageIndex AND Section = IFNULL(OLD.FirstSortSection, '') AND StoreID = OLD.StoreID) - 1); DELETE FROM FirstSortSectionCount WHERE LanguageIndex = OLD.FirstSortLanguageIndex AND Section = IFNULL(OLD.FirstSortSection, '') AND StoreID = OLD.StoreID AND number = 0; END;

					Drop Trigger If Exists [FirstSortSectionInsert];
					CREATE TRIGGER [FirstSortSectionInsert] AFTER INSERT On [ABPerson] BEGIN INSERT OR REPLACE INTO FirstSortSectionCount VALUES(NEW.FirstSortLanguageIndex, IFNULL(NEW.FirstSortSection, ''), NEW.StoreID, 1 + IFNULL((SELECT number from FirstSortSectionCount WHERE LanguageIndex = NEW.FirstSortLanguageIndex AND Section = IFNULL(NEW.FirstSortSection, '') AND StoreID = NEW.StoreID), 0));END;

					Drop Trigger If Exists [FirstSortSectionUpdate];
					CREATE TRIGGER [FirstSortSectionUpdate] AFTER UPDATE On [ABPerson] BEGIN INSERT OR REPLACE INTO FirstSortSectionCount VALUES(OLD.FirstSortLanguageIndex, IFNULL(OLD.FirstSortSection, ''), OLD.StoreID, (SELECT number from FirstSortSectionCount WHERE LanguageIndex = OLD.FirstSortLanguageIndex AND Section = IFNULL(OLD.FirstSortSection, '') AND StoreID = OLD.StoreID) - 1);DELETE FROM FirstSortSectionCount WHERE (LanguageIndex = OLD.FirstSortLanguageIndex AND Section = IFNULL(OLD.FirstSortSection, '') AND StoreID = OLD.StoreID AND number = 0) OR number is null;INSERT OR REPLACE INTO FirstSortSectionCount VALUES(NEW.FirstSortLanguageIndex, IFNULL(NEW.FirstSortSection, ''), NEW.StoreID, 1 + IFNULL((SELECT number from FirstSortSectionCount WHERE LanguageIndex = NEW.FirstSortLanguageIndex AND Section = IFNULL(NEW.FirstSortSection, '') AND StoreID = NEW.StoreID), 0));END;

					Drop Trigger If Exists [LastSortSectionDelete];
					CREATE TRIGGER LastSortSectionDelete AFTER DELETE ON ABPerson BEGIN INSERT OR REPLACE INTO LastSortSectionCount VALUES(OLD.LastSortLanguageIndex, IFNULL(OLD.LastSortSection, ''), OLD.StoreID, (SELECT number from LastSortSectionCount WHERE LanguageIndex = OLD.LastSortLanguageIndex AND Section = IFNULL(OLD.LastSortSection, '') AND StoreID = OLD.StoreID) - 1); DELETE FROM LastSortSectionCount WHERE LanguageIndex = OLD.LastSortLanguageIndex AND Section = IFNULL(OLD.LastSortSection, '') AND StoreID = OLD.StoreID AND number = 0; END;

					Drop Trigger If Exists [LastSortSectionInsert];
					CREATE TRIGGER [LastSortSectionInsert] AFTER INSERT On [ABPerson] BEGIN INSERT OR REPLACE INTO LastSortSectionCount VALUES(NEW.LastSortLanguageIndex, IFNULL(NEW.LastSortSection, ''), NEW.StoreID, 1 + IFNULL((SELECT number from LastSortSectionCount WHERE LanguageIndex = NEW.LastSortLanguageIndex AND Section = IFNULL(NEW.LastSortSection, '') AND StoreID = NEW.StoreID), 0));END;

					Drop Trigger If Exists [LastSortSectionUpdate];
					CREATE TRIGGER [LastSortSectionUpdate] AFTER UPDATE On [ABPerson]BEGIN INSERT OR REPLACE INTO LastSortSectionCount VALUES(OLD.LastSortLanguageIndex, IFNULL(OLD.LastSortSection, ''), OLD.StoreID, (SELECT number from LastSortSectionCount WHERE LanguageIndex = OLD.LastSortLanguageIndex AND Section = IFNULL(OLD.LastSortSection, '') AND StoreID = OLD.StoreID) - 1);DELETE FROM LastSortSectionCount WHERE (LanguageIndex = OLD.LastSortLanguageIndex AND Section = IFNULL(OLD.LastSortSection, '') AND StoreID = OLD.StoreID AND number = 0) OR number is null;INSERT OR REPLACE INTO LastSortSectionCount VALUES(NEW.LastSortLanguageIndex, IFNULL(NEW.LastSortSection, ''), NEW.StoreID, 1 + IFNULL((SELECT number from LastSortSectionCount WHERE LanguageIndex = NEW.LastSortLanguageIndex AND Section = IFNULL(NEW.LastSortSection, '') AND StoreID = NEW.StoreID), 0));END;
					";

            // The sort indexes come in two forms, one of them led by StoreID so that per-store
            // listings can use it. The property/value index compares value with NOCASE, so only
            // lookups that compare with that same collation can use it.
            string creatIndexCMD = @"
                    Drop Index If Exists [ABFirstSortIndex];
					CREATE INDEX ABFirstSortIndex on ABPerson(FirstSortLanguageIndex, FirstSortSection, FirstSort) ;

					Drop Index If Exists [ABFirstSortStoreIndex];
					CREATE INDEX ABFirstSortStoreIndex on ABPerson(StoreID, FirstSortLanguageIndex, FirstSortSection, FirstSort);

					Drop Index If Exists [ABLastSortIndex];
					CREATE INDEX ABLastSortIndex on ABPerson(LastSortLanguageIndex, LastSortSection, LastSort);

					Drop Index If Exists [ABLastSortStoreIndex];
					CREATE INDEX ABLastSortStoreIndex on ABPerson(StoreID, LastSortLanguageIndex, LastSortSection, LastSort);

					Drop Index If Exists [ABMultiValueEntryKeyIndex];
					CREATE INDEX ABMultiValueEntryKeyIndex ON ABMultiValueEntry(key);

					Drop Index If Exists [ABMultiValueLabelIndex];
					CREATE  INDEX [ABMultiValueLabelIndex] On [ABMultiValue] ([label] ) ;

                    Drop Index If Exists [ABMultiValuePropertyValueIndex];
                    CREATE  INDEX [ABMultiValuePropertyValueIndex] On [ABMultiValue] ([property] ,[value] Collate NOCASE ) ;

					Drop Index If Exists [ABMultiValueRecordIDIndex];
					CREATE  INDEX [ABMultiValueRecordIDIndex] On [ABMultiValue] ([record_id] ) ;

					Drop Index If Exists [ABPhoneLastFourIndex];
					CREATE  INDEX [ABPhoneLastFourIndex] On [ABPhoneLastFour] ([value] ) ;

					Drop Index If Exists [ABRecent_date_index];
					CREATE  INDEX [ABRecent_date_index] On [ABRecent] (	[property] ,[date] ) ;

					Drop Index If Exists [ABRecent_value_index];
					CREATE  INDEX [ABRecent_value_index] On [ABRecent] ([property] ,
					[value] ) ;";


            try
            {
                // The order matters: triggers and indexes name tables that exist only after the
                // first batch has run.
                ExecuteNonQuery(creatTableCMD, conn);
                ExecuteNonQuery(creatTriggerCMD, conn);
                ExecuteNonQuery(creatIndexCMD, conn);
                return true;
            }
            catch
            {
                return false;
            }
        }

		/// <summary>
		/// Reads one person through the default addressBookConn.
		/// </summary>
		public ContactPerson GetPersonDTO(int id, bool withImage, bool numfilter)
        {
            return this.GetPersonDTO(id, withImage, numfilter, this.addressBookConn);
        }

		/// <summary>
		/// Wraps id in a one-element list and reuses the list reader. It returns null when conn is
		/// null or when no ABPerson row has that ROWID.
		/// </summary>
		public ContactPerson GetPersonDTO(int id, bool withImage, bool numfilter, SQLiteConnection conn)
        {
            List<int> list = new List<int>();
            list.Add(id);
            List<ContactPerson> dTOList = this.GetPersonDTOList(list, withImage, numfilter, conn);
            if ((dTOList != null) && (dTOList.Count > 0))
            {
                return dTOList[0];
            }
            return null;
        }

		/// <summary>
		/// Uses addressBookConn, no image connection and no progress events.
		/// </summary>
		public List<ContactPerson> GetPersonDTOList(List<int> idList, bool withImage, bool numfilter)
        {
            return this.GetPersonDTOList(idList, withImage, numfilter, this.addressBookConn);
        }

		/// <summary>
		/// Uses addressBookConn and a null image connection, and lets the caller turn progress
		/// events on or off.
		/// </summary>
		public List<ContactPerson> GetPersonDTOList(List<int> idList, bool withImage, bool numfilter, bool fireEvent)
        {
			return this.GetPersonDTOList(idList, withImage, numfilter, this.addressBookConn, null, fireEvent);
        }

		/// <summary>
		/// Reads from the given connection with no image connection and no events.
		/// </summary>
		public List<ContactPerson> GetPersonDTOList(List<int> idList, bool withImage, bool numfilter, SQLiteConnection conn)
        {
			return this.GetPersonDTOList(idList, withImage, numfilter, conn, null);
        }

		/// <summary>
		/// Same as the full overload with fireEvent false, so OnExportContact is never raised.
		/// </summary>
		public List<ContactPerson> GetPersonDTOList(List<int> idList, bool withImage, bool numfilter, SQLiteConnection conn, SQLiteConnection imgConn)
		{
			return this.GetPersonDTOList(idList, withImage, numfilter, conn, imgConn, false);
		}

		/// <summary>
		/// Builds the people in idList, or all people when idList is null or empty. A null conn
		/// returns null, while a query that fails or finds nothing returns an empty list. withImage
		/// adds three photo sizes, numfilter strips non-digits from phone numbers, and fireEvent
		/// raises OnExportContact once per person and honours Cancel.
		/// </summary>
		public List<ContactPerson> GetPersonDTOList(
            List<int> idList,
			bool withImage,
			bool numfilter,
			SQLiteConnection conn,
			SQLiteConnection imgConn,
			bool fireEvent)
        {
            if (conn == null)
                return null;

            string err = string.Empty;
            // The {0} placeholder filters ABPerson before the joins. The result has one row per
            // person, group and multi-value combination: a person in 2 groups with 3 multi-values
            // yields 6 rows, and a person with neither yields 1 row of NULL group and value
            // columns. Sorting by ROWID keeps all rows of a person next to each other, which the
            // loop below depends on.
            string SQL = @"select * from 
						(select B.Name as GroupName,A.* from
						(select * from [ABPerson] {0}) as A 
						left join 
						(select * from [ABGroup] left join [abgroupmembers] on rowid = group_id) AS B
						on A.ROWID = B.member_id) as C
						left join [ABMultiValue] as D on C.ROWID = record_id
						order by ROWID DESC;";

            string condition = string.Empty;
            // Example: ids 5 and 9 give "5,9," then "5,9", and the filter becomes " where rowid in
            // (5,9) ".
            if (idList != null && idList.Count > 0)
            {
                foreach (int i in idList)
                {
                    condition += i.ToString() + ",";
                }

                condition = condition.TrimEnd(',');
                condition = " where rowid in (" + condition + ") ";
            }
            SQL = string.Format(SQL, condition);

            List<ContactPerson> list = new List<ContactPerson>();
			// The error text written to err is not examined here. A null table or an empty result
			// falls through to return the empty list.
			DataTable dt = SQLiteClass.ExecuteSQL(SQL, conn, ref err);
            if (dt != null && dt.Rows.Count > 0)
            {
                // id holds the ROWID of the person being built, and -1 means none yet. A row whose
                // ROWID differs from id starts a new person, which works only because a person's
                // rows are contiguous.
                int id = -1;
                ContactPerson current = null;
                // The Total passed here is the row count of a distinct projection over the ROWID
                // column.
                ImOrExportEventArgs evtArgs = new ImOrExportEventArgs(0, dt.DefaultView.ToTable(true, "ROWID").Rows.Count, string.Empty, false);
                foreach (DataRow objRow in dt.Rows)
                {
                    try
                    {
                        // A row whose ROWID cannot be read gives -1 and is ignored entirely,
                        // including its property.
                        int rowid = this.GetValue<int>(objRow["ROWID"], -1);

                        if (rowid != -1)
                        {
                            if (rowid == id)
                            {
                                string value = GetValue<string>(objRow["GroupName"], string.Empty);
                                // The group join repeats the same group name once for every
                                // multi-value row of that person, so names already present are
                                // skipped. Whole names are compared: "Work" is still appended
                                // if "Coworkers" is already there.
                                if (value.Length > 0 && Array.IndexOf(current.GroupName.Split(','), value) < 0)
                                    current.GroupName += (current.GroupName.Length > 0 ? "," : "") + value;
                            }
                            else
                            {
                                // The first row of a person supplies every ABPerson column. Later
                                // rows for the same ROWID only add group names and properties.
                                id = rowid;
                                current = new ContactPerson();
                                current.ID = rowid;
                                current.GroupName = GetValue<string>(objRow["GroupName"], string.Empty);
                                current.LastName = GetValue<string>(objRow["Last"], string.Empty);
                                current.FirstName = GetValue<string>(objRow["First"], string.Empty);
                                current.MiddleName = GetValue<string>(objRow["Middle"], string.Empty);
                                current.FirstPhonetic = GetValue<string>(objRow["FirstPhonetic"], string.Empty);
                                current.MiddlePhonetic = GetValue<string>(objRow["MiddlePhonetic"], string.Empty);
                                current.LastPhonetic = GetValue<string>(objRow["LastPhonetic"], string.Empty);
                                current.Organization = GetValue<string>(objRow["Organization"], string.Empty);
                                current.Department = GetValue<string>(objRow["Department"], string.Empty);
                                current.Note = GetValue<string>(objRow["Note"], string.Empty);
                                current.Kind = GetValue<int>(objRow["Kind"], 0);
                                current.JobTitle = GetValue<string>(objRow["JobTitle"], string.Empty);
                                current.NickName = GetValue<string>(objRow["NickName"], string.Empty);
                                current.Prefix = GetValue<string>(objRow["Prefix"], string.Empty);
                                current.Suffix = GetValue<string>(objRow["Suffix"], string.Empty);
                                current.CompositeNameFallback = GetValue<string>(objRow["CompositeNameFallback"], string.Empty);

                                // A DBNull Birthday becomes null through the as-cast, so no
                                // birthday is set. Text such as "315532800.5" is cut at the dot to
                                // "315532800" before parsing. Anything that does not parse as a
                                // whole number leaves Birthday unset.
                                if (objRow["Birthday"] != null)
                                {
                                    string birthday = objRow["Birthday"] as string;
                                    if (!string.IsNullOrEmpty(birthday))
                                    {
                                        int dot = birthday.IndexOf('.');
                                        if (dot > -1)
                                        {
                                            birthday = birthday.Substring(0, dot);
                                        }
                                        long seconds;
                                        if (long.TryParse(birthday, out seconds))
                                        {
                                            current.Birthday = Common.GetPcTime(seconds);
                                        }
                                    }
                                }
                                long creationDate;
                                // DBNull.ToString() returns an empty string, so a missing date
                                // fails TryParse and CreationTime stays unset. The same holds for
                                // ModificationDate below.
                                if ((objRow["CreationDate"] != null) && long.TryParse(objRow["CreationDate"].ToString(), out creationDate))
                                {
                                    current.CreationTime = Common.GetPcTime(creationDate);
                                }
                                long modificationDate;
                                if ((objRow["ModificationDate"] != null) && long.TryParse(objRow["ModificationDate"].ToString(), out modificationDate))
                                {
                                    current.LastModificationTime = Common.GetPcTime(modificationDate);
                                }
								// Progress advances once per person, and Total is the number of
								// distinct persons in the joined rows.
								if (fireEvent)
								{
									evtArgs.Current++;
									evtArgs.StateText = current.ToString();
									this.OnExportContact(evtArgs);
									// Breaking here leaves the whole row loop before list.Add
									// runs. The returned list therefore holds only the people
									// finished before the one that was cancelled.
									if (evtArgs.Cancel)
									{
										break;
									}
								}
								
								// The person is added before its properties are filled in. Later
								// rows add properties to this same object, so the entry in the
								// list picks them up.
								list.Add(current);
                            }
                            // Every row also contributes one property for its ABMultiValue match,
                            // including the first row of a new person. That is why current must be
                            // set before this point.
                            // A person in several groups repeats each match once per group, so a
                            // property whose UID is already in the list is not added again.
                            PropertyDTO propertyDTO = new PropertyDTO();
                            propertyDTO.UID = GetValue<int>(objRow["UID"], -1);
                            propertyDTO.Label = GetValue<int>(objRow["label"], 0);
                            
                            // A person with no multi-value rows gets a DBNull from the left join.
                            // Property then defaults to PhoneNumber and UID to -1, and the
                            // property is not added.
                            propertyDTO.Property = (PropertyTypes)GetValue<int>(objRow["Property"], (int)PropertyTypes.PhoneNumber);
                            // The label text is looked up through conn once for every row,
                            // including rows whose property is later dropped as a duplicate.
                            propertyDTO.LabelKey = GetLabelValue(propertyDTO.Label, conn);

                            #region 设置value
                            propertyDTO.Identifier = GetValue<int>(objRow["identifier"], 0);
                            // A NULL value column goes to the else branch, where only addresses
                            // get any further handling. Other property types keep no Value in that
                            // case.
                            if (objRow["value"] != null && !(objRow["value"] is DBNull))
                            {
                                switch (propertyDTO.Property)
                                {
                                    // Date values follow the same rule as Birthday: they are cut
                                    // at the first dot, then parsed as whole seconds and converted
                                    // by Common.GetPcTime. Text that does not parse leaves Value
                                    // unset.
                                    case PropertyTypes.Date:
                                        {
                                            string date = objRow["value"] as string;
                                            if (!string.IsNullOrEmpty(date))
                                            {
                                                int dot = date.IndexOf('.');
                                                if (dot > -1)
                                                {
                                                    date = date.Substring(0, dot);
                                                }
                                                long seconds;
                                                if (long.TryParse(date, out seconds))
                                                {
                                                    propertyDTO.Value = Common.GetPcTime(seconds);
                                                }
                                            }
                                            break;
                                        }
                                    case PropertyTypes.PhoneNumber:
                                        {
                                            string number = GetValue<string>(objRow["value"], string.Empty);
                                            if (numfilter)
                                            {
                                                // The pattern removes every run of non-digit
                                                // characters. For example, "+1 (555) 010-9999"
                                                // becomes "15550109999".
                                                number = Regex.Replace(number, @"[^\d]*", "");
                                            }
                                            propertyDTO.Value = number;
                                            break;
                                        }
                                    case PropertyTypes.Address:
                                        {
                                            try
                                            {
                                                string err_address = string.Empty;
                                                // Address parts are stored in ABMultiValueEntry
                                                // under parent_id equal to this multi-value's UID,
                                                // with key names taken from ABMultiValueEntryKey.
                                                // This query runs again for each repeated row of the
                                                // same address.
                                                string SQL_address = "SELECT A.*,B.value as keyvalue FROM ABMultiValueEntry as A LEFT join [ABMultiValueEntryKey] as B On A.[key] = B.rowid where A.parent_id = " + propertyDTO.UID;
                                                DataTable dt_address = SQLiteClass.ExecuteSQL(SQL_address, conn, ref err_address);
                                                // When no entry rows exist, Value is left unset and
                                                // is not replaced with an empty AddressDTO.
                                                if (dt_address != null && dt_address.Rows.Count > 0)
                                                {
                                                    AddressDTO data = new AddressDTO();
                                                    foreach (DataRow row in dt_address.Rows)
                                                    {
                                                        // A key with no matching name comes back as DBNull,
                                                        // which ToString turns into "". Neither that nor any
                                                        // key outside the six cases sets a field.
                                                        // Lowercasing the key makes the match ignore case.
                                                        string key = row["keyvalue"].ToString().ToLower();

                                                        switch (key)
                                                        {
                                                            case "street":
                                                                data.Street = GetValue<string>(row["value"], string.Empty);
                                                                break;
                                                            case "state":
                                                                data.State = GetValue<string>(row["value"], string.Empty);
                                                                break;
                                                            case "zip":
                                                                data.Zip = GetValue<string>(row["value"], string.Empty);
                                                                break;
                                                            case "city":
                                                                data.City = GetValue<string>(row["value"], string.Empty);
                                                                break;
                                                            case "countrycode":
                                                                data.CountryCode = GetValue<string>(row["value"], string.Empty);
                                                                break;
                                                            case "country":
                                                                data.Country = GetValue<string>(row["value"], string.Empty);
                                                                break;
                                                        }
                                                    }
                                                    propertyDTO.Value = data;
                                                }
                                            }
                                            catch
                                            {
                                                // Any failure while reading the address parts stores
                                                // an empty string instead of an AddressDTO.
                                                // Consumers must therefore handle both types in
                                                // Value.
                                                propertyDTO.Value = string.Empty;
                                            }
                                            break;
                                        }
                                   
                                    default:
                                        // Every other property type is kept as its raw string,
                                        // with an empty string in place of a null.
                                        propertyDTO.Value = GetValue<string>(objRow["value"], string.Empty);
                                        break;


                                }
                            }
                            else
                            {
                                // The parts of an address are read from ABMultiValueEntry, so a
                                // NULL value column on the ABMultiValue row still does not skip
                                // the lookup.
                                if (propertyDTO.Property == PropertyTypes.Address)
                                {
                                    try
                                    {
                                        string err_address = string.Empty;
                                        string SQL_address = "SELECT A.*,B.value as keyvalue FROM ABMultiValueEntry as A LEFT join [ABMultiValueEntryKey] as B On A.[key] = B.rowid where A.parent_id = " + propertyDTO.UID;
                                        DataTable dt_address = SQLiteClass.ExecuteSQL(SQL_address, conn, ref err_address);
                                        if (dt_address != null && dt_address.Rows.Count > 0)
                                        {
                                            AddressDTO data = new AddressDTO();
                                            foreach (DataRow row in dt_address.Rows)
                                            {
                                                string key = row["keyvalue"].ToString().ToLower();

                                                switch (key)
                                                {
                                                    case "street":
                                                        data.Street = GetValue<string>(row["value"], string.Empty);
                                                        break;
                                                    case "state":
                                                        data.State = GetValue<string>(row["value"], string.Empty);
                                                        break;
                                                    case "zip":
                                                        data.Zip = GetValue<string>(row["value"], string.Empty);
                                                        break;
                                                    case "city":
                                                        data.City = GetValue<string>(row["value"], string.Empty);
                                                        break;
                                                    case "countrycode":
                                                        data.CountryCode = GetValue<string>(row["value"], string.Empty);
                                                        break;
                                                    case "country":
                                                        data.Country = GetValue<string>(row["value"], string.Empty);
                                                        break;
                                                }
                                            }
                                            propertyDTO.Value = data;
                                        }
                                    }
                                    catch
                                    {
                                        propertyDTO.Value = string.Empty;
                                    }
                                }
                            }

                            #endregion
                            // This runs on every row of the person, so all three photos are
                            // fetched again for each joined row and overwrite the earlier result.
                            // The lookups use imgConn rather than conn.
                            if (withImage)
                            {
                                current.Photo = m_image.GetPhoto(current.ID, PhotoFormats.MEDIUM,imgConn);
                                current.Photo_Src = m_image.GetPhoto(current.ID, PhotoFormats.ORIGINAL,imgConn);
                                current.Photo_Thumbnail = this.m_image.GetPhoto(current.ID, PhotoFormats.THUMBNAIL, imgConn);
                            }
                            // A UID of -1 marks the empty left-join row of a person with no
                            // multi-values, and that row is never added.
                            if (propertyDTO.UID != -1 && !current.PropertyList.Exists(p => p.UID == propertyDTO.UID))
                                current.PropertyList.Add(propertyDTO);
                        }

                    }
                    catch (Exception)
                    {
                        // An exception drops only the current row, and the loop then moves on to
                        // the next one.
                        continue;
                    }
                }
            }
            // The list keeps the query's descending ROWID order, not the order of idList.
            return list;

        }	
		
		/// <summary>
		/// Forwards to the overload that takes a connection, using addressBookConn.
		/// </summary>
		public List<ContactPerson> GetSimilar(ContactPerson person, bool withImage, bool numfilter)
        {
            return this.GetSimilar(person, withImage, numfilter, this.addressBookConn);
        }
    }
}
