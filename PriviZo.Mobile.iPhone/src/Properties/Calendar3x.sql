-- Changes from the 2.x calendar database to the 3.x one (run after Calendar2x.sql).
ALTER TABLE Calendar ADD COLUMN immutable INTEGER;
ALTER TABLE Calendar ADD COLUMN supported_entity_types INTEGER;
ALTER TABLE Event ADD COLUMN availability INTEGER;
ALTER TABLE Event ADD COLUMN privacy_level INTEGER;
ALTER TABLE Event ADD COLUMN external_tracking_status INTEGER;
ALTER TABLE EventChanges ADD COLUMN external_id_tag TEXT;
ALTER TABLE Task ADD COLUMN description TEXT;
ALTER TABLE Task ADD COLUMN user_mod_date INTEGER;
ALTER TABLE Task ADD COLUMN creation_date INTEGER;
ALTER TABLE Task ADD COLUMN start_date INTEGER;
ALTER TABLE Task ADD COLUMN reminder_date INTEGER;
ALTER TABLE Task ADD COLUMN privacy_level INTEGER;
ALTER TABLE Task ADD COLUMN is_recurring INTEGER;
ALTER TABLE Attendee ADD COLUMN external_id TEXT;
