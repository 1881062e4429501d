-- The sample vault: a subscription database (CID 8) in the schema of SpecDroid/Assets/eng.sql
-- with a small catalogue. The names in Manufacturer.Manufacturer, Machine_Header.Model and
-- Machine_File.Filename are DES-encoded with EncryptDecryptQueryString and SCTools' key; the plain
-- names are in the comments.
-- It runs after eng.sql (the schema, one UserSettings row and English), which the build puts first.
UPDATE UserSettings SET CID = 8, DiscontinuedAllowed = 1, CustomerName = 'Sample Corp', Data_Version = '2.1';
INSERT INTO Language VALUES ('de', 'Deutsch');
-- Literal 4 is the home screen's Search button; 42 has no German text (falls back to English).
INSERT INTO Literal VALUES
  (1, 'en', 'Europe'), (1, 'de', 'Europa'), (2, 'en', 'North America'), (2, 'de', 'Nordamerika'),
  (3, 'en', 'Global'), (3, 'de', 'Global'), (4, 'en', 'Search'), (4, 'de', 'Suche'),
  (10, 'en', 'Earthmoving'), (10, 'de', 'Erdbewegung'),
  (11, 'en', 'Compact equipment'), (11, 'de', 'Kompaktgeräte'),
  (20, 'en', 'Excavators'), (20, 'de', 'Bagger'), (21, 'en', 'Wheel loaders'), (21, 'de', 'Radlader'),
  (22, 'en', 'Mini excavators'), (22, 'de', 'Minibagger'),
  (30, 'en', 'Crawler excavators'), (30, 'de', 'Kettenbagger'),
  (31, 'en', 'Wheeled excavators'), (31, 'de', 'Mobilbagger'),
  (40, 'en', 'Engine'), (40, 'de', 'Motor'), (41, 'en', 'Rated power'), (41, 'de', 'Nennleistung'),
  (42, 'en', 'Engine model'),
  (43, 'en', 'Dimensions and weights'), (43, 'de', 'Abmessungen und Gewichte'),
  (44, 'en', 'Weights'), (44, 'de', 'Gewichte'),
  (45, 'en', 'Operating weight'), (45, 'de', 'Einsatzgewicht'),
  (46, 'en', 'Transport'), (46, 'de', 'Transport'),
  (47, 'en', 'Transport length'), (47, 'de', 'Transportlänge'),
  (48, 'en', 'Cab'), (48, 'de', 'Kabine'),
  (49, 'en', 'Sound level in cab'), (49, 'de', 'Schallpegel in der Kabine');
-- Region 0 (every region) is not listed on the Region screen.
INSERT INTO Region VALUES (0, 3), (1, 1), (2, 2);
INSERT INTO Family VALUES (1, 10), (2, 11);
-- Excavators (1) have sub-ranges; Wheel loaders (2) and Mini excavators (3) have none.
INSERT INTO Range VALUES (1, 1, 20), (2, 1, 21), (3, 2, 22);
INSERT INTO Sub_Range VALUES (1, 1, 30, 1), (2, 1, 31, 2);
-- Arden Works, Borealis Machines, Corvan
INSERT INTO Manufacturer VALUES (1, 'sO73gbcWdDR+qNtCktPBmw=='), (2, 'dMeYEGiOKg2L9+ODMXJcS0k6PZ5Vf5cz'),
  (3, '9fr0tNmIJEg=');
-- 1 AX 210, 2 B 220 TIER 4, 3 AX 180, 4 BW 150, 5 C 200, 6 AL 90, 7 CL 100, 8 B 18
INSERT INTO Machine_Header VALUES
  (1, 1, 1, 'zuFZ/IQ73kw=', 5, 6), (2, 2, 1, '5z/wDInQxnFL9Pqg0bzPng==', 4, 4),
  (3, 1, 1, 'Eo6zUIDYdQo=', 3, 3), (4, 2, 1, 'rbRwdLR9WQA=', 5, 5),
  (5, 3, 1, 'DPpX2dBaGus=', 4, 0), (6, 1, 2, 'pNqImlM6jDA=', 5, 6),
  (7, 3, 2, 'c/mHn8Xxajw=', 4, 4), (8, 2, 3, 'NWPwztLnl9g=', 0, 0);
-- AX 180 is discontinued, BW 150 discontinued with status 3; C 200 is sold in North America
-- only, CL 100 in Europe only.
INSERT INTO Machine_Detail VALUES (1, 0, 2), (2, 0, 2), (3, 0, 1), (4, 0, 3), (5, 2, 2), (6, 0, 2),
  (7, 1, 2), (8, 0, 2);
INSERT INTO Machine_Sub_Range VALUES (1, 1), (2, 1), (3, 1), (4, 2), (5, 1), (5, 2);
INSERT INTO Unit VALUES (1, 'kW', 'hp', 1.34102), (2, 'kg', 'lb', 2.20462), (3, 'mm', 'in', 0.0393701),
  (4, 'dB(A)', 'dB(A)', 1);
-- No machine has a cab sound level, so the Cab header (9, 10) is not shown.
INSERT INTO Attribute VALUES
  (1, 1, 1, 'S', 40, 0), (2, 1, 2, 'N', 41, 1), (3, 1, 3, 'A', 42, 0), (4, 1, 4, 'S', 43, 0),
  (5, 1, 5, 'H', 44, 0), (6, 1, 6, 'N', 45, 2), (7, 1, 7, 'U', 46, 0), (8, 1, 8, 'N', 47, 3),
  (9, 1, 9, 'H', 48, 0), (10, 1, 10, 'N', 49, 4),
  (11, 2, 1, 'S', 40, 0), (12, 2, 2, 'N', 41, 1), (13, 2, 3, 'N', 45, 2),
  (14, 3, 1, 'S', 40, 0), (15, 3, 2, 'N', 41, 1);
-- B 220's power differs in North America (region 2).
INSERT INTO Machine_Attribute VALUES
  (1, 2, 0, '129'), (1, 3, 0, 'AR 6.7'), (1, 6, 0, '21500'), (1, 8, 0, '9540'),
  (2, 2, 0, '118'), (2, 2, 2, '122'), (2, 3, 0, 'BM-4.8'), (2, 6, 0, '22300'),
  (3, 2, 0, '110'), (3, 6, 0, '18200'), (3, 8, 0, '8900'),
  (4, 2, 0, '105'), (4, 3, 0, 'BM-4.5'), (4, 6, 0, '15100'),
  (5, 2, 2, '125'), (5, 6, 2, '20100'),
  (6, 12, 0, '140'), (6, 13, 0, '12800'), (7, 12, 0, '150'), (7, 13, 0, '13500'),
  (8, 15, 0, '12.4');
-- AX210_brochure.pdf, AX210_front.png
INSERT INTO Machine_File VALUES (1, 0, 'aQoIng7h+hW9d7FbzR+YodcHlJBj6n+J', 'application/pdf', 'en', 1),
  (1, 0, 'XxPmg8FyuN93O4l+q1lyHg==', 'image/png', 'xx', 2);
INSERT INTO Machine_File_Description VALUES (1, 'Brochure'), (2, 'Front view');
