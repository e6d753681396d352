-- /data/data/com.android.providers.contacts/databases/contacts.db
-- The phone's contacts database (stand-in data, Android contacts provider tables, with the call log in calls).
-- phones.type: 0 custom, 1 home, 2 mobile, 3 work; contact_methods.kind: 1 e-mail, 2 postal; calls.type: 1 in, 2 out, 3 missed.
CREATE TABLE people (_id INTEGER PRIMARY KEY, _sync_account TEXT, _sync_id TEXT, name TEXT, notes TEXT, times_contacted INTEGER NOT NULL DEFAULT 0,
  last_time_contacted INTEGER, starred INTEGER NOT NULL DEFAULT 0, custom_ringtone TEXT, send_to_voicemail INTEGER, phonetic_name TEXT);
CREATE TABLE phones (_id INTEGER PRIMARY KEY, person INTEGER, type INTEGER NOT NULL, number TEXT, number_key TEXT, label TEXT, isprimary INTEGER NOT NULL DEFAULT 0);
CREATE TABLE contact_methods (_id INTEGER PRIMARY KEY, person INTEGER, kind INTEGER NOT NULL, data TEXT, aux_data TEXT, type INTEGER NOT NULL, label TEXT,
  isprimary INTEGER NOT NULL DEFAULT 0);
CREATE TABLE organizations (_id INTEGER PRIMARY KEY, company TEXT, type INTEGER NOT NULL, label TEXT, title TEXT, person INTEGER, isprimary INTEGER NOT NULL DEFAULT 0);
CREATE TABLE groups (_id INTEGER PRIMARY KEY, _sync_account TEXT, _sync_id TEXT, name TEXT NOT NULL, notes TEXT, system_id TEXT, should_sync INTEGER NOT NULL DEFAULT 0);
CREATE TABLE groupmembership (_id INTEGER PRIMARY KEY, person INTEGER, group_id INTEGER, group_sync_account TEXT, group_sync_id TEXT);
CREATE TABLE photos (_id INTEGER PRIMARY KEY, person INTEGER, data BLOB, exists_on_server INTEGER NOT NULL DEFAULT 0, local_version TEXT);
CREATE TABLE calls (_id INTEGER PRIMARY KEY, number TEXT, date INTEGER, duration INTEGER, type INTEGER, new INTEGER, name TEXT, numbertype INTEGER, numberlabel TEXT);

INSERT INTO groups VALUES (1, NULL, NULL, 'System Group: My Contacts', NULL, 'Contacts', 1);
INSERT INTO groups VALUES (2, NULL, NULL, 'System Group: Starred in Android', NULL, 'Starred in Android', 1);
INSERT INTO groups VALUES (3, NULL, NULL, 'Friends', NULL, NULL, 1);

INSERT INTO people VALUES (1, NULL, NULL, 'Zhang Wei', 'Met at the fair; likes tea
and chess', 3, NULL, 1, NULL, 0, NULL);
INSERT INTO people VALUES (2, NULL, NULL, 'Li Na', NULL, 1, NULL, 0, NULL, 0, NULL);
INSERT INTO people VALUES (3, NULL, NULL, 'Wang Fang', NULL, 0, NULL, 0, NULL, NULL, NULL);

INSERT INTO phones VALUES (1, 1, 2, '13800138000', '00083100831', NULL, 1);
INSERT INTO phones VALUES (2, 1, 1, '010-12345678', '87654321-010', NULL, 0);
INSERT INTO phones VALUES (3, 1, 3, '010-87654321', '12345678-010', NULL, 0);
INSERT INTO phones VALUES (4, 1, 0, '555', '555', 'Boat', 0);
INSERT INTO phones VALUES (5, 2, 2, '13900139000', '00093100931', NULL, 1);
INSERT INTO phones VALUES (6, 3, 3, '02112345678', '87654321120', NULL, 1);

INSERT INTO contact_methods VALUES (1, 1, 1, 'zhang.wei@example.com', NULL, 1, NULL, 1);
INSERT INTO contact_methods VALUES (2, 1, 2, 'No. 1 Chang An Street, Beijing', NULL, 1, NULL, 0);
INSERT INTO contact_methods VALUES (3, 2, 1, 'li.na@example.com', NULL, 2, NULL, 0);

INSERT INTO organizations VALUES (1, 'Example Trading Co.', 1, NULL, 'Manager', 1, 1);

INSERT INTO groupmembership VALUES (1, 1, 1, NULL, NULL);
INSERT INTO groupmembership VALUES (2, 1, 2, NULL, NULL);
INSERT INTO groupmembership VALUES (3, 2, 1, NULL, NULL);
INSERT INTO groupmembership VALUES (4, 2, 3, NULL, NULL);
INSERT INTO groupmembership VALUES (5, 3, 1, NULL, NULL);

-- a 2x2 PNG
INSERT INTO photos VALUES (1, 1, X'89504E470D0A1A0A0000000D4948445200000002000000020802000000FDD49A73000000124944415478DA63F8CFC0C000C20CFF8100001FEE05FBF1ABBA770000000049454E44AE426082', 0, NULL);

INSERT INTO calls VALUES (1, '13800138000', 1267416300000, 65, 1, 0, 'Zhang Wei', 2, NULL);
INSERT INTO calls VALUES (2, '13900139000', 1267491600000, 120, 2, 0, 'Li Na', 2, NULL);
INSERT INTO calls VALUES (3, '10086', 1267612200000, 0, 3, 1, NULL, 0, NULL);
