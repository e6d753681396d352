-- /data/data/com.android.providers.telephony/databases/mmssms.db
-- The phone's message database (stand-in data, the telephony provider's sms table). type: 1 inbox, 2 sent.
CREATE TABLE sms (_id INTEGER PRIMARY KEY, thread_id INTEGER, address TEXT, person INTEGER, date INTEGER, protocol INTEGER, read INTEGER DEFAULT 0,
  status INTEGER DEFAULT -1, type INTEGER, reply_path_present INTEGER, subject TEXT, body TEXT, service_center TEXT);

INSERT INTO sms VALUES (1, 1, '13800138000', 1, 1267416300000, 0, 1, -1, 1, 0, NULL, 'Lunch at noon?', '+8613800100500');
INSERT INTO sms VALUES (2, 1, '13800138000', 1, 1267416600000, NULL, 1, -1, 2, NULL, NULL, 'Yes, see you there', NULL);
INSERT INTO sms VALUES (3, 2, '10086', NULL, 1267704000000, 0, 0, -1, 1, 0, NULL, '您的余额不足十元', '+8613800100500');
