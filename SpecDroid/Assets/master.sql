-- The bundled master database: the installed subscriptions. OEM.CID names the subscription's
-- database file ("eng" for CID 0); the one row with Live = 1 is the current subscription.
CREATE TABLE OEM (CID INTEGER, Name TEXT, Live INTEGER);
INSERT INTO OEM VALUES (0, 'Not activated', 1);
