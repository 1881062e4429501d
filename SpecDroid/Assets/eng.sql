-- The bundled subscription database "eng": the app before activation (CID 0, English, the
-- catalogue tables empty). The build turns this text into the asset file with sqlite3.
-- Machine_Header.Model, Manufacturer.Manufacturer and Machine_File.Filename are stored
-- DES-encoded (EncryptDecryptQueryString with SCTools' key).

-- One row. Expires: the expiry day as an OLE Automation date number (days since 1899-12-30).
CREATE TABLE UserSettings (CID INTEGER, Language_ID TEXT, Region_ID INTEGER, Family_ID INTEGER,
  Range_ID INTEGER, Sub_Range_ID INTEGER, Manufacturer_ID INTEGER, Machine_ID INTEGER,
  Competitor_ID INTEGER, Competitor_ID2 INTEGER, Imperial INTEGER, Discontinued INTEGER,
  DiscontinuedAllowed INTEGER, UA INTEGER, Expires REAL, Filename TEXT, ShowNow INTEGER,
  Views INTEGER, Fileviews INTEGER, Platform TEXT, Device_ID TEXT, CustomerName TEXT,
  Data_Version TEXT);
CREATE TABLE Language (Language_ID TEXT, Language TEXT);
CREATE TABLE Literal (Literal_ID INTEGER, Language_ID TEXT, Text TEXT);
CREATE TABLE Region (Region_ID INTEGER, Literal_ID INTEGER);
CREATE TABLE Family (Family_ID INTEGER, Literal_ID INTEGER);
CREATE TABLE Range (Range_ID INTEGER, Family_ID INTEGER, Literal_ID INTEGER);
CREATE TABLE Sub_Range (Sub_Range_ID INTEGER, Range_ID INTEGER, Literal_ID INTEGER, Sort_ID INTEGER);
CREATE TABLE Manufacturer (Manufacturer_ID INTEGER, Manufacturer TEXT);
CREATE TABLE Machine_Header (Machine_ID INTEGER, Manufacturer_ID INTEGER, Range_ID INTEGER,
  Model TEXT, Tier_ID INTEGER, Stage_ID INTEGER);
-- Status_ID 2: current; any other: discontinued (3 is marked ***). Region_ID 0: every region.
CREATE TABLE Machine_Detail (Machine_ID INTEGER, Region_ID INTEGER, Status_ID INTEGER);
CREATE TABLE Machine_Sub_Range (Machine_ID INTEGER, Sub_Range_ID INTEGER);
-- Imperial value = metric value * Factor.
CREATE TABLE Unit (Unit_ID INTEGER, Metric TEXT, Imperial TEXT, Factor REAL);
-- DataType: S section, H header, U sub-header, N number, A text. Unit_ID 0: no unit.
CREATE TABLE Attribute (Attribute_ID INTEGER, Range_ID INTEGER, Sort_ID INTEGER, DataType TEXT,
  Literal_ID INTEGER, Unit_ID INTEGER NOT NULL DEFAULT 0);
CREATE TABLE Machine_Attribute (Machine_ID INTEGER, Attribute_ID INTEGER, Region_ID INTEGER, Value TEXT);
CREATE TABLE Machine_File (Machine_ID INTEGER, Region_ID INTEGER, Filename TEXT, Content_Type TEXT,
  Language_ID TEXT, Description_ID INTEGER);
CREATE TABLE Machine_File_Description (ID INTEGER, Description TEXT);
CREATE TABLE Saved_Media (Filename TEXT, Bytes INTEGER, Machine_ID INTEGER, Description_ID INTEGER);

-- Expires 73050 is 31 December 2099.
INSERT INTO UserSettings VALUES (0, 'en', 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 73050, '', 0, 0, 0,
  '', '', '', '');
INSERT INTO Language VALUES ('en', 'English');
