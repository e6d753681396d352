/*
 * Builds an empty address-book schema in SQLite, in one of two layouts, on a connection the caller
 * supplies. Each builder holds three SQL batches (tables, then triggers, then indexes) and runs
 * them in that order through ExecuteNonQuery, because SQLite only creates triggers and indexes on
 * tables that already exist. Every object is dropped if present before it is created, so running a
 * builder on a file that already holds these objects replaces them with empty ones. The triggers
 * keep per-section person counts in step with ABPerson inserts, updates and deletes, and remove
 * ABPhoneLastFour rows when their ABMultiValue row is deleted. Both builders report success as a
 * bool and swallow any exception.
 */
using System;
using System.Data.SQLite;
using PriviZo.Utility;

namespace PriviZo.Mobile.iPhone
{
    public sealed partial class AddressBookDB : IDisposable
    {
        /// <summary>
        /// Builds the first, simpler layout, where sort-section counts are kept per first character
        /// of FirstSort and LastSort, with no store or language columns. Returns true only when all
        /// three batches run without an exception; a null connection gives false before any SQL
        /// runs.
        /// </summary>
        private bool CreateDB_For_1X(SQLiteConnection conn)
        {
            if (conn == null)
                return false;

            string strBaseCreatQuery = string.Empty;
            // Table batch. The Drop-then-Create pairs let the method run on a file that already
            // has these tables: their data is discarded and each table is rebuilt empty.
            // AUTOINCREMENT on the ROWID of ABGroup and ABPerson stops SQLite from reusing the id
            // of a deleted row. The UNIQUE constraints bound duplicates: one membership per group,
            // member type and member, one entry per parent and key, one row per label or key text,
            // and one count row per section character, which lets the triggers' INSERT OR REPLACE
            // overwrite a count instead of adding a row. Columns declared without a type store
            // values as given.
            strBaseCreatQuery = @"
					Drop Table IF EXISTS [ABGroup];
					Create  TABLE [ABGroup](
					[ROWID] INTEGER PRIMARY KEY AUTOINCREMENT
					,[Name] TEXT  
					);

					Drop Table IF EXISTS [ABGroupChanges];
					Create  TABLE [ABGroupChanges](
					[record] INTEGER
					,[type] INTEGER
					);

					Drop Table IF EXISTS [ABGroupMembers];
					Create  TABLE [ABGroupMembers](
					[UID] INTEGER PRIMARY KEY
					,[group_id] INTEGER
					,[member_type] INTEGER
					,[member_id] INTEGER
					,UNIQUE(group_id,member_type,member_id) 
					);

					Drop Table IF EXISTS [ABMultiValue];
					Create  TABLE [ABMultiValue](
					[UID] INTEGER PRIMARY KEY
					,[record_id] INTEGER
					,[property] INTEGER
					,[identifier] INTEGER
					,[label] INTEGER
					,[value] TEXT  
					);

					Drop Table IF EXISTS [ABMultiValueEntry];
					Create  TABLE [ABMultiValueEntry](
					[parent_id] INTEGER
					,[key] INTEGER
					,[value] TEXT
					,UNIQUE(parent_id,key)
					);

					Drop Table IF EXISTS [ABMultiValueEntryKey];
					Create  TABLE [ABMultiValueEntryKey](
					[value] TEXT
					, UNIQUE(value) 
					);

					Drop Table IF EXISTS [ABMultiValueLabel];
					Create  TABLE [ABMultiValueLabel](
					[value] TEXT
					, UNIQUE(value)
					);

					Drop Table IF EXISTS [ABPerson];
					Create  TABLE [ABPerson](
					[ROWID] INTEGER PRIMARY KEY AUTOINCREMENT
					,[First] TEXT
					,[Last] TEXT
					,[Middle] TEXT
					,[FirstPhonetic] TEXT
					,[MiddlePhonetic] TEXT
					,[LastPhonetic] TEXT
					,[Organization] TEXT
					,[Department] TEXT
					,[Note] TEXT
					,[Kind] INTEGER
					,[Birthday] TEXT
					,[JobTitle] TEXT
					,[Nickname] TEXT
					,[Prefix] TEXT
					,[Suffix] TEXT
					,[FirstSort] TEXT
					,[LastSort] TEXT
					,[CreationDate] INTEGER
					,[ModificationDate] INTEGER
					,[CompositeNameFallback] TEXT
					);

					Drop Table IF EXISTS [ABPersonChanges];
					Create  TABLE [ABPersonChanges](
					[record] INTEGER
					,[type] INTEGER
					);

					Drop Table IF EXISTS [ABPersonMultiValueDeletes];
					Create  TABLE [ABPersonMultiValueDeletes](
					[record_id] INTEGER
					,[property_id] INTEGER
					,[identifier] INTEGER
					);

					Drop Table IF EXISTS [ABPhoneLastFour];
					Create  TABLE [ABPhoneLastFour](
					[multivalue_id] INTEGER PRIMARY KEY
					,[value] TEXT
					);

					Drop Table IF EXISTS [ABRecent];
					Create  TABLE [ABRecent](
					[date] INTEGER
					,[name] 
					,[property] INTEGER
					,[value] 
					);

					Drop Table IF EXISTS [sorting_first_section_list];
					Create  TABLE [sorting_first_section_list](
					[character] 
					,[number] 
					, UNIQUE(character)
					);

					Drop Table IF EXISTS [sorting_last_section_list];
					Create  TABLE [sorting_last_section_list](
					[character] 
					,[number] 
					, UNIQUE(character)
					);

					Drop Table IF EXISTS [_SqliteDatabaseProperties];
					Create  TABLE [_SqliteDatabaseProperties](
					[key] TEXT
					,[value] TEXT
					, UNIQUE(key)
					);";


            // Trigger batch keeping the two sorting lists as counts of persons per first character
            // of FirstSort or LastSort, with a NULL sort key counted under '~'. On insert, the row
            // for the new character is replaced with its count plus one, or 1 when no row exists
            // yet; e.g. FirstSort 'Smith' with ('S', 4) gives ('S', 5). On delete, the old
            // character's count drops by one and the row stays even at 0. On update, both steps
            // run, old first, so a kept character returns to the same count ('S' 5, then 4, then
            // 5), while 'Smith' to 'Jones' moves one from 'S' to 'J'.
            string strTriggerCreatQuery = @"Drop Trigger If Exists [delete_first_prefix_trigger];
					Create  Trigger [delete_first_prefix_trigger] AFTER DELETE On [ABPerson] 
					BEGIN
					INSERT OR REPLACE INTO sorting_first_section_list VALUES(substr(IFNULL(OLD.FirstSort, '~'), 1, 1), (SELECT number from sorting_first_section_list WHERE character = substr(IFNULL(OLD.FirstSort, '~'), 1, 1)) - 1);
					END;

					Drop Trigger If Exists [delete_last_prefix_trigger];
					Create  Trigger [delete_last_prefix_trigger] AFTER DELETE On [ABPerson] 
					BEGIN
					INSERT OR REPLACE INTO sorting_last_section_list VALUES(substr(IFNULL(Old.LastSort, '~'), 1, 1), (SELECT number from sorting_last_section_list WHERE character = substr(IFNULL(Old.LastSort, '~'), 1, 1)) - 1);
					END;

					Drop Trigger If Exists [delete_phone_last_four];
					Create  Trigger [delete_phone_last_four] AFTER DELETE On [ABMultiValue] 
					BEGIN
					DELETE FROM ABPhoneLastFour WHERE multivalue_id = OLD.UID;
					END;

					Drop Trigger If Exists [sorting_first_prefix_trigger];
					Create  Trigger [sorting_first_prefix_trigger] AFTER INSERT On [ABPerson] 
					BEGIN
					INSERT OR REPLACE INTO sorting_first_section_list VALUES(substr(IFNULL(NEW.FirstSort, '~'), 1, 1), 1 + IFNULL((SELECT number from sorting_first_section_list WHERE character = substr(IFNULL(NEW.FirstSort, '~'), 1, 1)), 0));
					END;

					Drop Trigger If Exists [sorting_last_prefix_trigger];
					Create  Trigger [sorting_last_prefix_trigger] AFTER INSERT On [ABPerson] 
					BEGIN
					INSERT OR REPLACE INTO sorting_last_section_list VALUES(substr(IFNULL(NEW.LastSort, '~'), 1, 1), 1 + IFNULL((SELECT number from sorting_last_section_list WHERE character = substr(IFNULL(NEW.LastSort, '~'), 1, 1)), 0));
					END;

					Drop Trigger If Exists [update_first_prefix_trigger];
					Create  Trigger [update_first_prefix_trigger] AFTER UPDATE On [ABPerson] 
					BEGIN 
					INSERT OR REPLACE INTO sorting_first_section_list VALUES(substr(IFNULL(OLD.FirstSort, '~'), 1, 1), (SELECT number from sorting_first_section_list WHERE character = substr(IFNULL(OLD.FirstSort, '~'), 1, 1)) - 1); INSERT OR REPLACE INTO sorting_first_section_list VALUES(substr(IFNULL(NEW.FirstSort, '~'), 1, 1), 1 + IFNULL((SELECT number from sorting_first_section_list WHERE character = substr(IFNULL(NEW.FirstSort, '~'), 1, 1)), 0)); 
					END;

					Drop Trigger If Exists [update_last_prefix_trigger];
					Create  Trigger [update_last_prefix_trigger] AFTER UPDATE On [ABPerson] 
					BEGIN 
					INSERT OR REPLACE INTO sorting_last_section_list VALUES(substr(IFNULL(OLD.LastSort, '~'), 1, 1), (SELECT number from sorting_last_section_list WHERE character = substr(IFNULL(OLD.LastSort, '~'), 1, 1)) - 1); INSERT OR REPLACE INTO sorting_last_section_list VALUES(substr(IFNULL(NEW.LastSort, '~'), 1, 1), 1 + IFNULL((SELECT number from sorting_last_section_list WHERE character = substr(IFNULL(NEW.LastSort, '~'), 1, 1)), 0)); 
					END;";

            // Index batch: single-column indexes on the sort keys, multivalue label and record_id,
            // entry key and last-four value. The two ABRecent indexes lead with property, so
            // lookups by property then date, or by property then value, can use them.
            string strIndexCreatQuery = @"Drop Index If Exists [ABFirstSortIndex];
					CREATE  INDEX [ABFirstSortIndex] On [ABPerson] (
					[FirstSort] ) ;

					Drop Index If Exists [ABLastSortIndex];
					CREATE  INDEX [ABLastSortIndex] On [ABPerson] (
					[LastSort] ) ;

					Drop Index If Exists [ABMultiValueEntryKeyIndex];
					CREATE  INDEX [ABMultiValueEntryKeyIndex] On [ABMultiValueEntry] (
					[key] ) ;

					Drop Index If Exists [ABMultiValueLabelIndex];
					CREATE  INDEX [ABMultiValueLabelIndex] On [ABMultiValue] (
					[label] ) ;

					Drop Index If Exists [ABMultiValueRecordIDIndex];
					CREATE  INDEX [ABMultiValueRecordIDIndex] On [ABMultiValue] (
					[record_id] ) ;

					Drop Index If Exists [ABPhoneLastFourIndex];
					CREATE  INDEX [ABPhoneLastFourIndex] On [ABPhoneLastFour] (
					[value] ) ;

					Drop Index If Exists [ABRecent_date_index];
					CREATE  INDEX [ABRecent_date_index] On [ABRecent] (
					[property] ,
					[date] ) ;

					Drop Index If Exists [ABRecent_value_index];
					CREATE  INDEX [ABRecent_value_index] On [ABRecent] (
					[property] ,
					[value] ) ;";

            // Nothing here opens a transaction, so if a batch throws, the statements that already
            // ran stay applied and false reports a possibly partial schema.
            try
            {
                // The order matters because triggers and indexes name these tables. Each call
                // passes a whole multi-statement batch to one SQLiteCommand, which runs the
                // statements in sequence.
                ExecuteNonQuery(strBaseCreatQuery, conn);
                ExecuteNonQuery(strTriggerCreatQuery, conn);
                ExecuteNonQuery(strIndexCreatQuery, conn);
                return true;
            }
            catch 
            {
            }

            return false;
        }
		/// <summary>
		/// 地址簿第2版本的数据表创建
		/// </summary>
		/// <param name="conn"></param>
		/// <returns></returns>
        private bool CreateDB_For_2X(SQLiteConnection conn)
        {
            // Same contract as the first layout: false for a null connection or any exception, and
            // true once all three batches have run. This layout adds stores (ABStore and StoreID
            // columns), per-person search keys and section counts split by language index and
            // store.
            if (conn == null)
                return false;

            string strBaseCreatQuery = string.Empty;
            // Table batch. ABPerson gains section and language-index columns, and the
            // language-index columns have a DEFAULT that applies to any insert that omits them.
            // The section triggers read these columns, so such a person is counted under the
            // default index. The two SortSectionCount tables hold one count per (LanguageIndex,
            // Section, StoreID) by their UNIQUE constraint, which is what lets the triggers'
            // INSERT OR REPLACE overwrite a count. ABPersonSearchKey allows one row per person_id,
            // and ABStore one row per StoreInternalIdentifier.
            strBaseCreatQuery = @"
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
					CREATE TABLE ABPerson (ROWID INTEGER PRIMARY KEY AUTOINCREMENT, First TEXT, Last TEXT, Middle TEXT, FirstPhonetic TEXT, MiddlePhonetic TEXT, LastPhonetic TEXT, Organization TEXT, Department TEXT, Note TEXT, Kind INTEGER, Birthday TEXT, JobTitle TEXT, Nickname TEXT, Prefix TEXT, Suffix TEXT, FirstSort TEXT, LastSort TEXT, CreationDate INTEGER, ModificationDate INTEGER, CompositeNameFallback TEXT, ExternalIdentifier TEXT, StoreID INTEGER, DisplayName TEXT, FirstSortSection TEXT, LastSortSection TEXT, FirstSortLanguageIndex INTEGER DEFAULT 2147483647, LastSortLanguageIndex INTEGER DEFAULT 2147483647);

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
					CREATE TABLE ABStore (ROWID INTEGER PRIMARY KEY AUTOINCREMENT, Name TEXT, ExternalIdentifier TEXT, Type INTEGER, ConstraintsPath TEXT, ExternalModificationTag TEXT, StoreInternalIdentifier TEXT, AccountIdentifier TEXT, UNIQUE(StoreInternalIdentifier));

					Drop Table IF EXISTS [ABStoreChanges];
					CREATE TABLE ABStoreChanges (ROWID INTEGER PRIMARY KEY AUTOINCREMENT, record INTEGER, type INTEGER);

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

            // Trigger batch. Counts are keyed by language index, section and StoreID, with a NULL
            // section stored as ''. Insert adds one, starting from 0 when no row exists. Delete
            // subtracts one and then removes the row if it reached 0, so empty sections disappear.
            // Update subtracts from the old key, removes rows at 0 and any row whose number is
            // NULL, then adds to the new key. Example: moving the only person in section 'A' of
            // store 1 to 'B' takes ('A', 1) to 0 and removes it, and gives 'B' its previous count
            // plus one. DeleteSearchKey clears the deleted person's search key.
            string strTriggerCreatQuery = @"Drop Trigger If Exists [DeleteSearchKey];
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

            // Index batch. The sort indexes are composite in the order language index, section,
            // name, so ordering by those three columns can use them. ABFirstSortStore puts StoreID
            // first, for queries limited to one store.
            string strIndexCreatQuery = @"Drop Index If Exists [ABFirstSortIndex];
					CREATE INDEX ABFirstSortIndex on ABPerson(FirstSortLanguageIndex, FirstSortSection, FirstSort) ;

					Drop Index If Exists [ABFirstSortStore];
					CREATE INDEX ABFirstSortStore on ABPerson(StoreID, FirstSortLanguageIndex, FirstSortSection, FirstSort);

					Drop Index If Exists [ABLastSortIndex];
					CREATE INDEX ABLastSortIndex on ABPerson(LastSortLanguageIndex, LastSortSection, LastSort);

					Drop Index If Exists [ABMultiValueEntryKeyIndex];
					CREATE INDEX ABMultiValueEntryKeyIndex ON ABMultiValueEntry(key);

					Drop Index If Exists [ABMultiValueLabelIndex];
					CREATE  INDEX [ABMultiValueLabelIndex] On [ABMultiValue] ([label] ) ;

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
                // Same order and failure behaviour as the first layout: tables come before
                // triggers and indexes, and no transaction spans the three batches, so a false
                // return can leave part of the schema built.
                ExecuteNonQuery(strBaseCreatQuery, conn);
                ExecuteNonQuery(strTriggerCreatQuery, conn);
                ExecuteNonQuery(strIndexCreatQuery, conn);
                return true;
            }
            catch 
            {
            }

            return false;

        }
    }
}
