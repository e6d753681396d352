-- /data/data/com.android.providers.calendar/databases/calendar.db
-- The phone's calendar database (stand-in data, Android calendar provider tables as CalendarDB reads and writes them).
-- Times are milliseconds since 1970-01-01 00:00 UTC; the code reads them against 1970-01-01 08:00.
CREATE TABLE _sync_state (_id INTEGER PRIMARY KEY, _sync_account TEXT, data TEXT);
CREATE TABLE Calendars (_id INTEGER PRIMARY KEY, _sync_account TEXT, name TEXT, displayName TEXT, hidden INTEGER NOT NULL DEFAULT 0,
  color INTEGER, access_level INTEGER, selected INTEGER NOT NULL DEFAULT 1, timezone TEXT);
CREATE TABLE Events (_id INTEGER PRIMARY KEY, _sync_dirty INTEGER, _sync_mark INTEGER, calendar_id INTEGER NOT NULL, title TEXT,
  eventLocation TEXT, description TEXT, dtstart INTEGER, dtend INTEGER, eventTimezone TEXT, lastDate INTEGER,
  allDay INTEGER NOT NULL DEFAULT 0, hasAlarm INTEGER NOT NULL DEFAULT 0, rrule TEXT);
CREATE TABLE Instances (_id INTEGER PRIMARY KEY, event_id INTEGER, begin INTEGER NOT NULL, end INTEGER NOT NULL,
  startDay INTEGER, endDay INTEGER, startMinute INTEGER, endMinute INTEGER);
CREATE TABLE Reminders (_id INTEGER PRIMARY KEY, event_id INTEGER, minutes INTEGER, method INTEGER NOT NULL DEFAULT 0);
CREATE TABLE CalendarAlerts (_id INTEGER PRIMARY KEY, event_id INTEGER, begin INTEGER, end INTEGER, alarmTime INTEGER, state INTEGER, minutes INTEGER);

INSERT INTO _sync_state VALUES (1, 'owner@example.com', NULL);
INSERT INTO Calendars VALUES (1, 'owner@example.com', 'Personal', 'Personal', 0, -14069085, 700, 1, 'Asia/Shanghai');
INSERT INTO Calendars VALUES (2, 'owner@example.com', 'Work', 'Work', 1, -2350809, 700, 0, 'Asia/Shanghai');

-- weekly on Monday and Wednesday until 2010-03-01
INSERT INTO Events VALUES (1, 0, 0, 1, 'Team meeting', 'Room 301', 'Weekly status', 1262566800000, 1262570400000, 'Asia/Shanghai', NULL, 0, 0,
  'FREQ=WEEKLY;UNTIL=20100301T000000Z;WKST=SU;BYDAY=MO,WE');
-- two reminders
INSERT INTO Events VALUES (2, 0, 0, 1, 'Dentist', 'Main Street 5', NULL, 1265092200000, 1265095800000, 'Asia/Shanghai', NULL, 0, 1, NULL);
-- all day
INSERT INTO Events VALUES (3, 0, 0, 1, 'Holiday', NULL, NULL, 1266105600000, 1266192000000, 'UTC', NULL, 1, 0, NULL);
-- monthly on the second Tuesday, no end
INSERT INTO Events VALUES (4, 0, 0, 2, 'Book club', NULL, NULL, 1263294000000, 1263301200000, 'Asia/Shanghai', NULL, 0, 0, 'FREQ=MONTHLY;WKST=SU;BYDAY=2TU');

INSERT INTO Instances VALUES (1, 1, 1262566800000, 1262570400000, 2455201, 2455201, 540, 600);
INSERT INTO Instances VALUES (2, 2, 1265092200000, 1265095800000, 2455230, 2455230, 870, 930);
INSERT INTO Instances VALUES (3, 3, 1266105600000, 1266192000000, 2455242, 2455243, 0, 0);
INSERT INTO Instances VALUES (4, 4, 1263294000000, 1263301200000, 2455209, 2455209, 1140, 1260);
INSERT INTO Reminders VALUES (1, 2, 10, 1);
INSERT INTO Reminders VALUES (2, 2, 60, 1);
