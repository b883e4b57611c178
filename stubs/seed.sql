-- Data for runs of the updater against the SQL Server stand-in: a package number and a
-- database version of 8.0.1.0.
CREATE TABLE SoftwareMasterInfo(Id INT, PackageNumber NVARCHAR(20));
INSERT INTO SoftwareMasterInfo(Id, PackageNumber) VALUES(1, N'1001');
CREATE TABLE Versions(DBVer NVARCHAR(20), Comment NVARCHAR(400));
INSERT INTO Versions(DBVer, Comment) VALUES(N'8.0.1.0', N'Setup');
