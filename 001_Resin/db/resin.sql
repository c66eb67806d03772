-- Resin database: the tables, views, stored procedures and seed data of the application; run by SQL Server, or locally by the stand-in in stubs/SqlServer.

-- Tables
CREATE TABLE State (
	id int IDENTITY(1,1) PRIMARY KEY,
	name nvarchar(50) NOT NULL UNIQUE
);
GO
CREATE TABLE County (
	id int IDENTITY(1,1) PRIMARY KEY,
	name nvarchar(50) NOT NULL,
	code nvarchar(10) NOT NULL,
	stateId int NOT NULL REFERENCES State(id),
	population int NULL,
	latitude float NULL,
	longitude float NULL,
	minX float NULL,
	maxX float NULL,
	minY float NULL,
	maxY float NULL
);
GO
CREATE TABLE City (
	id int IDENTITY(1,1) PRIMARY KEY,
	name nvarchar(50) NOT NULL,
	latitude float NULL,
	longitude float NULL
);
GO
CREATE TABLE ZipCode (
	code nvarchar(10) NOT NULL PRIMARY KEY,
	latitude float NULL,
	longitude float NULL
);
GO
CREATE TABLE Organization (
	id int IDENTITY(1,1) PRIMARY KEY,
	name nvarchar(100) NOT NULL UNIQUE,
	isDataEnterer bit NOT NULL DEFAULT 1,
	isResourceOwner bit NOT NULL DEFAULT 1
);
GO
CREATE TABLE Role (
	id int IDENTITY(1,1) PRIMARY KEY,
	name nvarchar(50) NOT NULL UNIQUE,
	type nvarchar(10) NOT NULL,
	privilegeLevel int NOT NULL
);
GO
CREATE TABLE [User] (
	id int IDENTITY(1,1) PRIMARY KEY,
	name nvarchar(100) NOT NULL,
	email nvarchar(100) NULL,
	telephone nvarchar(30) NULL,
	fax nvarchar(30) NULL,
	mailingAddress nvarchar(100) NULL,
	mailingAddress2 nvarchar(100) NULL,
	mailingCity nvarchar(50) NULL,
	mailingState nvarchar(50) NULL,
	mailingZip nvarchar(10) NULL,
	credName nvarchar(50) NOT NULL UNIQUE,
	credPass nvarchar(100) NOT NULL,
	organizationId int NOT NULL REFERENCES Organization(id),
	isActiveRecord bit NOT NULL DEFAULT 1,
	usesDemoData bit NOT NULL DEFAULT 0
);
GO
CREATE TABLE XrefUserRole (
	userId int NOT NULL REFERENCES [User](id),
	roleId int NOT NULL REFERENCES Role(id),
	PRIMARY KEY (userId, roleId)
);
GO
CREATE TABLE LocationType (
	id int IDENTITY(1,1) PRIMARY KEY,
	name nvarchar(50) NOT NULL UNIQUE
);
GO
CREATE TABLE Location (
	id int IDENTITY(1,1) PRIMARY KEY,
	name nvarchar(100) NOT NULL UNIQUE,
	locationTypeId int NOT NULL REFERENCES LocationType(id),
	address nvarchar(200) NULL,
	cityId int NULL REFERENCES City(id),
	stateId int NULL REFERENCES State(id),
	zipCode nvarchar(10) NULL,
	countyId int NULL REFERENCES County(id),
	latitude float NULL,
	longitude float NULL,
	contactName nvarchar(100) NULL,
	contactPhoneNumber nvarchar(30) NULL,
	contactFaxNUmber nvarchar(30) NULL,
	contactEmail nvarchar(100) NULL,
	isActive bit NOT NULL DEFAULT 1,
	dataEntryOrganizationId int NULL REFERENCES Organization(id),
	resourceOwnerOrganizationId int NULL REFERENCES Organization(id)
);
GO
CREATE TABLE Unit (
	code nvarchar(10) NOT NULL PRIMARY KEY,
	name nvarchar(50) NULL,
	abbreviation nvarchar(10) NULL
);
GO
CREATE TABLE InventoryClass (
	id int IDENTITY(1,1) PRIMARY KEY,
	name nvarchar(50) NOT NULL UNIQUE
);
GO
CREATE TABLE DataDescriptor (
	id int IDENTITY(1,1) PRIMARY KEY,
	inputLabel nvarchar(100) NOT NULL,
	outputLabel nvarchar(100) NOT NULL,
	aggregateLabel nvarchar(100) NULL,
	displayOrder int NOT NULL DEFAULT 0,
	forEmergencyUseOnly bit NOT NULL DEFAULT 0
);
GO
CREATE TABLE XrefInventoryClassDataDescriptor (
	inventoryClassId int NOT NULL REFERENCES InventoryClass(id),
	dataDescriptorId int NOT NULL REFERENCES DataDescriptor(id),
	PRIMARY KEY (inventoryClassId, dataDescriptorId)
);
GO
CREATE TABLE ResourceType (
	id int IDENTITY(1,1) PRIMARY KEY,
	name nvarchar(100) NOT NULL UNIQUE,
	inventoryClassId int NULL REFERENCES InventoryClass(id),
	reportFrequency int NULL,
	displayOrder int NULL
);
GO
CREATE TABLE XrefResourceTypeDataDescriptor (
	resourceTypeId int NOT NULL,
	dataDescriptorId int NOT NULL REFERENCES DataDescriptor(id),
	PRIMARY KEY (resourceTypeId, dataDescriptorId)
);
GO
CREATE TABLE Resource (
	id int IDENTITY(1,1) PRIMARY KEY,
	name nvarchar(100) NOT NULL UNIQUE,
	resourceTypeId int NOT NULL REFERENCES ResourceType(id),
	unitCode nvarchar(10) NULL,
	isActive bit NOT NULL DEFAULT 1
);
GO
CREATE TABLE XrefLocationTypeResource (
	locationTypeId int NOT NULL REFERENCES LocationType(id),
	resourceId int NOT NULL REFERENCES Resource(id),
	PRIMARY KEY (locationTypeId, resourceId)
);
GO
CREATE TABLE Inventory (
	id int IDENTITY(1,1) PRIMARY KEY,
	locationId int NOT NULL REFERENCES Location(id),
	resourceId int NOT NULL REFERENCES Resource(id),
	dataDescriptorId int NOT NULL REFERENCES DataDescriptor(id),
	value int NULL,
	dateEntered datetime NOT NULL DEFAULT GETDATE(),
	userId int NULL REFERENCES [User](id),
	UNIQUE (locationId, resourceId, dataDescriptorId)
);
GO
CREATE TABLE ReportCategory (
	id int IDENTITY(1,1) PRIMARY KEY,
	name nvarchar(100) NOT NULL UNIQUE
);
GO
CREATE TABLE Report (
	id int IDENTITY(1,1) PRIMARY KEY,
	name nvarchar(100) NOT NULL,
	description nvarchar(500) NULL,
	fileName nvarchar(100) NOT NULL,
	isInHtmlFormat bit NOT NULL DEFAULT 1,
	isInExcelFormat bit NOT NULL DEFAULT 0,
	displayOrder int NOT NULL DEFAULT 0,
	minimumRoleId int NOT NULL REFERENCES Role(id),
	reportCategoryId int NOT NULL REFERENCES ReportCategory(id)
);
GO

-- Views
CREATE VIEW DataDescriptorsByResourceType AS
SELECT rd.resourceTypeId, d.id AS dataDescriptorId, d.inputLabel, d.outputLabel, d.aggregateLabel, d.displayOrder, d.forEmergencyUseOnly
FROM XrefResourceTypeDataDescriptor rd
JOIN DataDescriptor d ON d.id = rd.dataDescriptorId
GO
CREATE VIEW LocationListing AS
SELECT l.id, l.name, lt.name AS locationTypeName, l.address, ci.name AS cityName, s.name AS stateName, l.zipCode, co.name AS countyName,
	l.latitude, l.longitude, l.contactName, l.contactPhoneNumber, l.contactFaxNUmber, l.contactEmail, l.isActive,
	deo.name AS dataEntryOrganizationName, roo.name AS resourceOwnerOrganizationName,
	l.locationTypeId, l.countyId, l.dataEntryOrganizationId, l.resourceOwnerOrganizationId,
	CAST((SELECT COUNT(*) FROM XrefLocationTypeResource x
		JOIN Resource r ON r.id = x.resourceId
		JOIN XrefResourceTypeDataDescriptor rd ON rd.resourceTypeId = r.resourceTypeId
		JOIN DataDescriptor d ON d.id = rd.dataDescriptorId
		WHERE x.locationTypeId = l.locationTypeId AND r.isActive = 1 AND d.forEmergencyUseOnly = 0) AS int) AS QuestionCount,
	CAST((SELECT COUNT(*) FROM Inventory i
		JOIN Resource r ON r.id = i.resourceId
		JOIN XrefLocationTypeResource x ON x.resourceId = i.resourceId
		JOIN XrefResourceTypeDataDescriptor rd ON rd.resourceTypeId = r.resourceTypeId AND rd.dataDescriptorId = i.dataDescriptorId
		JOIN DataDescriptor d ON d.id = i.dataDescriptorId
		WHERE i.locationId = l.id AND x.locationTypeId = l.locationTypeId AND r.isActive = 1 AND d.forEmergencyUseOnly = 0 AND i.value IS NOT NULL) AS int) AS AnswerCount
FROM Location l
LEFT JOIN LocationType lt ON lt.id = l.locationTypeId
LEFT JOIN City ci ON ci.id = l.cityId
LEFT JOIN State s ON s.id = l.stateId
LEFT JOIN County co ON co.id = l.countyId
LEFT JOIN Organization deo ON deo.id = l.dataEntryOrganizationId
LEFT JOIN Organization roo ON roo.id = l.resourceOwnerOrganizationId
GO
CREATE VIEW NonNullInventoryCountByResourceType AS
SELECT rt.id AS resourceTypeId,
	CAST((SELECT COUNT(*) FROM Inventory i JOIN Resource r ON r.id = i.resourceId WHERE r.resourceTypeId = rt.id AND i.value IS NOT NULL) AS int) AS inventoryCount
FROM ResourceType rt
GO
CREATE VIEW LocationWithEmergencyContactAndDataManagerEmails AS
SELECT l.id, l.contactEmail AS [Contact Email], l.contactName, 'Emergency Contact' AS type
FROM Location l
WHERE l.contactEmail IS NOT NULL AND l.contactEmail <> ''
UNION
SELECT l.id, u.email AS [Contact Email], u.name AS contactName, 'Resource Owner Data Manager' AS type
FROM Location l
JOIN [User] u ON u.organizationId = l.resourceOwnerOrganizationId
JOIN XrefUserRole x ON x.userId = u.id
JOIN Role r ON r.id = x.roleId
WHERE r.name = 'DataManager' AND u.isActiveRecord = 1 AND u.email IS NOT NULL AND u.email <> ''
UNION
SELECT l.id, u.email AS [Contact Email], u.name AS contactName, 'Data Enty Data Manager' AS type
FROM Location l
JOIN [User] u ON u.organizationId = l.dataEntryOrganizationId
JOIN XrefUserRole x ON x.userId = u.id
JOIN Role r ON r.id = x.roleId
WHERE r.name = 'DataManager' AND u.isActiveRecord = 1 AND u.email IS NOT NULL AND u.email <> ''
GO

-- Stored procedures: sign-in and users
CREATE PROCEDURE Auth_DataUserType
	@credName nvarchar(50),
	@credPass nvarchar(100)
AS
BEGIN
	SET NOCOUNT ON;
	SELECT usesDemoData
	FROM [User]
	WHERE credName = @credName AND credPass = @credPass AND isActiveRecord = 1;
END
GO
CREATE PROCEDURE Auth
	@credName nvarchar(50),
	@credPass nvarchar(100)
AS
BEGIN
	SET NOCOUNT ON;
	SELECT u.id, u.name, u.organizationId, o.name AS organizationName, u.usesDemoData
	FROM [User] u
	JOIN Organization o ON o.id = u.organizationId
	WHERE u.credName = @credName AND u.credPass = @credPass AND u.isActiveRecord = 1;
END
GO
CREATE PROCEDURE SelectUserRoles
	@userId int
AS
BEGIN
	SET NOCOUNT ON;
	SELECT x.roleId, r.name, r.type, r.privilegeLevel
	FROM XrefUserRole x
	JOIN Role r ON r.id = x.roleId
	WHERE x.userId = @userId
	ORDER BY r.type, r.privilegeLevel DESC;
END
GO
CREATE PROCEDURE SelectUserDetails
	@userId int
AS
BEGIN
	SET NOCOUNT ON;
	SELECT u.id, u.name, u.email, u.telephone, u.fax, u.mailingAddress, u.mailingAddress2, u.mailingCity, u.mailingState, u.mailingZip,
		u.credName, u.organizationId,
		(SELECT TOP 1 r.id FROM XrefUserRole x JOIN Role r ON r.id = x.roleId WHERE x.userId = u.id AND r.type = 'input' ORDER BY r.privilegeLevel DESC) AS roleId,
		(SELECT TOP 1 r.id FROM XrefUserRole x JOIN Role r ON r.id = x.roleId WHERE x.userId = u.id AND r.type = 'output' ORDER BY r.privilegeLevel DESC) AS outputRoleId
	FROM [User] u
	WHERE u.id = @userId;
END
GO
CREATE PROCEDURE DeactivateUser
	@userId int
AS
BEGIN
	SET NOCOUNT ON;
	UPDATE [User] SET isActiveRecord = 0 WHERE id = @userId;
END
GO

-- Stored procedures: resources, location types, inventory administration
CREATE PROCEDURE AdminSelectResources
	@resourceTypeID int
AS
BEGIN
	SET NOCOUNT ON;
	SELECT r.id, r.name, r.unitCode, u.abbreviation AS unitAbbreviation, r.isActive, r.resourceTypeId, rt.name AS resourceTypeName
	FROM Resource r
	JOIN ResourceType rt ON rt.id = r.resourceTypeId
	LEFT JOIN Unit u ON u.code = r.unitCode
	WHERE r.resourceTypeId = @resourceTypeID
	ORDER BY r.name;
END
GO
CREATE PROCEDURE ResourcesByResourceType
	@resourceTypeId int,
	@locationTypeId int
AS
BEGIN
	SET NOCOUNT ON;
	SELECT r.id, r.name, r.isActive, x.locationTypeId
	FROM Resource r
	LEFT JOIN XrefLocationTypeResource x ON x.resourceId = r.id AND x.locationTypeId = @locationTypeId
	WHERE r.resourceTypeId = @resourceTypeId
	ORDER BY r.name;
END
GO
CREATE PROCEDURE ResourceTypesByLocationType
	@locationTypeId int
AS
BEGIN
	SET NOCOUNT ON;
	SELECT rt.id, rt.name, CAST(COUNT(*) AS int) AS resourceCount
	FROM ResourceType rt
	JOIN Resource r ON r.resourceTypeId = rt.id
	JOIN XrefLocationTypeResource x ON x.resourceId = r.id
	WHERE x.locationTypeId = @locationTypeId
	GROUP BY rt.id, rt.name
	ORDER BY rt.name;
END
GO
CREATE PROCEDURE NonRelatedResourceTypesByLocationType
	@locationTypeId int
AS
BEGIN
	SET NOCOUNT ON;
	SELECT rt.id, rt.name
	FROM ResourceType rt
	WHERE NOT EXISTS (
		SELECT 1 FROM Resource r JOIN XrefLocationTypeResource x ON x.resourceId = r.id
		WHERE r.resourceTypeId = rt.id AND x.locationTypeId = @locationTypeId)
	ORDER BY rt.name;
END
GO
CREATE PROCEDURE AddLocationTypeResourceTypeXref
	@locationTypeId int,
	@resourceTypeId int
AS
BEGIN
	SET NOCOUNT ON;
	INSERT INTO XrefLocationTypeResource (locationTypeId, resourceId)
	SELECT @locationTypeId, r.id
	FROM Resource r
	WHERE r.resourceTypeId = @resourceTypeId
	AND NOT EXISTS (SELECT 1 FROM XrefLocationTypeResource x WHERE x.locationTypeId = @locationTypeId AND x.resourceId = r.id);
END
GO
CREATE PROCEDURE DeleteLocationTypeResourceXrefByResourceType
	@resourceTypeId int,
	@locationTypeId int
AS
BEGIN
	SET NOCOUNT ON;
	DELETE FROM XrefLocationTypeResource
	WHERE locationTypeId = @locationTypeId
	AND resourceId IN (SELECT id FROM Resource WHERE resourceTypeId = @resourceTypeId);
END
GO
CREATE PROCEDURE DeleteAllEmergencyInventory
AS
BEGIN
	DELETE FROM Inventory
	WHERE dataDescriptorId IN (SELECT id FROM DataDescriptor WHERE forEmergencyUseOnly = 1);
END
GO

-- Stored procedures: reports list
CREATE PROCEDURE SelectReportsByPrivilegeLevel
	@privilegeLevel int,
	@includeMapReports int = 0
AS
BEGIN
	SET NOCOUNT ON;
	SELECT r.id, r.name, r.description, r.fileName, r.isInHtmlFormat, r.isInExcelFormat, r.displayOrder,
		r.minimumRoleId, ro.name AS roleName, r.reportCategoryId, c.name AS categoryName
	FROM Report r
	JOIN Role ro ON ro.id = r.minimumRoleId
	JOIN ReportCategory c ON c.id = r.reportCategoryId
	WHERE ro.privilegeLevel <= @privilegeLevel
	AND (ISNULL(@includeMapReports, 0) = 1 OR CHARINDEX('Map.aspx', r.fileName) = 0)
	ORDER BY r.reportCategoryId, r.displayOrder, r.name;
END
GO

-- Stored procedures: location lists
CREATE PROCEDURE SelectLocationList
	@locationTypeId int = -1,
	@countyId int = -1
AS
BEGIN
	SET NOCOUNT ON;
	SELECT * FROM LocationListing
	WHERE (ISNULL(@locationTypeId, -1) = -1 OR locationTypeId = @locationTypeId)
	AND (ISNULL(@countyId, -1) = -1 OR countyId = @countyId)
	ORDER BY name;
END
GO
CREATE PROCEDURE SelectLocationListByOrganization
	@organizationId int,
	@locationTypeId int = -1,
	@countyId int = -1
AS
BEGIN
	SET NOCOUNT ON;
	SELECT * FROM LocationListing
	WHERE (dataEntryOrganizationId = @organizationId OR resourceOwnerOrganizationId = @organizationId)
	AND (ISNULL(@locationTypeId, -1) = -1 OR locationTypeId = @locationTypeId)
	AND (ISNULL(@countyId, -1) = -1 OR countyId = @countyId)
	ORDER BY name;
END
GO
CREATE PROCEDURE SelectActiveLocationListByOrganization
	@organizationId int,
	@locationTypeId int = -1,
	@countyId int = -1
AS
BEGIN
	SET NOCOUNT ON;
	SELECT * FROM LocationListing
	WHERE isActive = 1
	AND (dataEntryOrganizationId = @organizationId OR resourceOwnerOrganizationId = @organizationId)
	AND (ISNULL(@locationTypeId, -1) = -1 OR locationTypeId = @locationTypeId)
	AND (ISNULL(@countyId, -1) = -1 OR countyId = @countyId)
	ORDER BY name;
END
GO
CREATE PROCEDURE SelectLocationsInList
	@locationIdList nvarchar(4000)
AS
BEGIN
	SET NOCOUNT ON;
	SELECT * FROM LocationListing
	WHERE CHARINDEX(',' + CAST(id AS varchar(10)) + ',', ',' + @locationIdList + ',') > 0
	ORDER BY name;
END
GO
CREATE PROCEDURE SelectLocationsInListByOrganization
	@organizationId int,
	@locationIdList nvarchar(4000)
AS
BEGIN
	SET NOCOUNT ON;
	SELECT * FROM LocationListing
	WHERE CHARINDEX(',' + CAST(id AS varchar(10)) + ',', ',' + @locationIdList + ',') > 0
	AND (dataEntryOrganizationId = @organizationId OR resourceOwnerOrganizationId = @organizationId)
	ORDER BY name;
END
GO

-- Stored procedures: data entry and location report
CREATE PROCEDURE SelectResourceTypesByLocationWithStats
	@locationId int
AS
BEGIN
	SET NOCOUNT ON;
	DECLARE @locationTypeId int;
	SET @locationTypeId = (SELECT locationTypeId FROM Location WHERE id = @locationId);
	SELECT rt.id, rt.name, rt.reportFrequency,
		CAST((SELECT COUNT(*) FROM Resource r JOIN XrefLocationTypeResource x ON x.resourceId = r.id
			WHERE r.resourceTypeId = rt.id AND r.isActive = 1 AND x.locationTypeId = @locationTypeId) AS int) AS numberResourcesInType,
		CAST((SELECT COUNT(*) FROM XrefResourceTypeDataDescriptor rd JOIN DataDescriptor d ON d.id = rd.dataDescriptorId
			WHERE rd.resourceTypeId = rt.id AND d.forEmergencyUseOnly = 0) AS int) AS numberNonEmergencyDescriptorColumns,
		CAST((SELECT COUNT(*) FROM XrefResourceTypeDataDescriptor rd JOIN DataDescriptor d ON d.id = rd.dataDescriptorId
			WHERE rd.resourceTypeId = rt.id AND d.forEmergencyUseOnly = 1) AS int) AS numberEmergencyDescriptorColumns,
		CAST((SELECT COUNT(*) FROM Inventory i
			JOIN Resource r ON r.id = i.resourceId
			JOIN XrefLocationTypeResource x ON x.resourceId = r.id
			JOIN XrefResourceTypeDataDescriptor rd ON rd.resourceTypeId = r.resourceTypeId AND rd.dataDescriptorId = i.dataDescriptorId
			JOIN DataDescriptor d ON d.id = i.dataDescriptorId
			WHERE i.locationId = @locationId AND r.resourceTypeId = rt.id AND r.isActive = 1 AND x.locationTypeId = @locationTypeId
			AND d.forEmergencyUseOnly = 0 AND i.value IS NOT NULL) AS int) AS numberNonEmergencyInventoryResponses,
		CAST((SELECT COUNT(*) FROM Inventory i
			JOIN Resource r ON r.id = i.resourceId
			JOIN XrefLocationTypeResource x ON x.resourceId = r.id
			JOIN XrefResourceTypeDataDescriptor rd ON rd.resourceTypeId = r.resourceTypeId AND rd.dataDescriptorId = i.dataDescriptorId
			JOIN DataDescriptor d ON d.id = i.dataDescriptorId
			WHERE i.locationId = @locationId AND r.resourceTypeId = rt.id AND r.isActive = 1 AND x.locationTypeId = @locationTypeId
			AND d.forEmergencyUseOnly = 1 AND i.value IS NOT NULL) AS int) AS numberEmergencyInventoryResponses
	FROM ResourceType rt
	WHERE EXISTS (SELECT 1 FROM Resource r JOIN XrefLocationTypeResource x ON x.resourceId = r.id
		WHERE r.resourceTypeId = rt.id AND r.isActive = 1 AND x.locationTypeId = @locationTypeId)
	ORDER BY rt.displayOrder, rt.name;
END
GO
CREATE PROCEDURE SelectInventoryByResourceTypeAndLocation
	@locationId int,
	@resourceTypeId int,
	@emergencyData int = 0
AS
BEGIN
	SET NOCOUNT ON;
	DECLARE @locationTypeId int;
	SET @locationTypeId = (SELECT locationTypeId FROM Location WHERE id = @locationId);
	SELECT r.id, r.name, r.unitCode, u.abbreviation AS unitAbbreviation
	FROM Resource r
	JOIN XrefLocationTypeResource x ON x.resourceId = r.id
	LEFT JOIN Unit u ON u.code = r.unitCode
	WHERE r.resourceTypeId = @resourceTypeId AND r.isActive = 1 AND x.locationTypeId = @locationTypeId
	ORDER BY r.name;
	SELECT d.id, d.id AS dataDescriptorId, d.inputLabel, d.outputLabel, d.displayOrder, d.forEmergencyUseOnly
	FROM XrefResourceTypeDataDescriptor rd
	JOIN DataDescriptor d ON d.id = rd.dataDescriptorId
	WHERE rd.resourceTypeId = @resourceTypeId
	AND (d.forEmergencyUseOnly = 0 OR ISNULL(@emergencyData, 0) = 1)
	ORDER BY d.displayOrder, d.id;
	SELECT i.id, r.id AS resourceId, d.id AS dataDescriptorId, i.value, i.dateEntered, rt.reportFrequency, d.displayOrder, d.forEmergencyUseOnly
	FROM Resource r
	JOIN ResourceType rt ON rt.id = r.resourceTypeId
	JOIN XrefLocationTypeResource x ON x.resourceId = r.id
	JOIN XrefResourceTypeDataDescriptor rd ON rd.resourceTypeId = r.resourceTypeId
	JOIN DataDescriptor d ON d.id = rd.dataDescriptorId
	LEFT JOIN Inventory i ON i.locationId = @locationId AND i.resourceId = r.id AND i.dataDescriptorId = d.id
	WHERE r.resourceTypeId = @resourceTypeId AND r.isActive = 1 AND x.locationTypeId = @locationTypeId
	AND (d.forEmergencyUseOnly = 0 OR ISNULL(@emergencyData, 0) = 1)
	ORDER BY r.name, d.displayOrder, d.id;
END
GO

-- Stored procedures: resource reports
CREATE PROCEDURE ReportResources
AS
BEGIN
	SET NOCOUNT ON;
	SELECT rt.id AS resourceTypeId, rt.name AS resourceTypeName, ic.name AS inventoryClassName, rt.reportFrequency, rt.displayOrder
	FROM ResourceType rt
	LEFT JOIN InventoryClass ic ON ic.id = rt.inventoryClassId
	ORDER BY rt.displayOrder, rt.name;
	SELECT r.resourceTypeId, r.id AS resourceId, r.name AS resourceName, r.isActive, r.unitCode, u.name AS unitName, u.abbreviation AS unitAbbreviation
	FROM Resource r
	LEFT JOIN Unit u ON u.code = r.unitCode
	ORDER BY r.name;
	SELECT rd.resourceTypeId, d.id AS dataDescriptorId, d.inputLabel, d.outputLabel, d.displayOrder, d.forEmergencyUseOnly
	FROM XrefResourceTypeDataDescriptor rd
	JOIN DataDescriptor d ON d.id = rd.dataDescriptorId
	ORDER BY rd.resourceTypeId, d.displayOrder;
END
GO
CREATE PROCEDURE ReportResourceLocationAssignments
AS
BEGIN
	SET NOCOUNT ON;
	SELECT id, name
	FROM LocationType
	ORDER BY name;
	SELECT lt.id AS locationTypeId, rt.id AS resourceTypeId, rt.name AS resourceTypeName
	FROM LocationType lt
	CROSS JOIN ResourceType rt
	WHERE EXISTS (SELECT 1 FROM XrefLocationTypeResource x JOIN Resource r ON r.id = x.resourceId
		WHERE x.locationTypeId = lt.id AND r.resourceTypeId = rt.id)
	ORDER BY lt.id, rt.id;
END
GO
CREATE PROCEDURE SelectResourcesByResourceTypeAndLocationType
	@resourceTypeId int,
	@locationTypeId int
AS
BEGIN
	SET NOCOUNT ON;
	SELECT r.id, r.name, r.isActive, r.unitCode, u.abbreviation AS unitAbbreviation, x.locationTypeId
	FROM Resource r
	LEFT JOIN Unit u ON u.code = r.unitCode
	LEFT JOIN XrefLocationTypeResource x ON x.resourceId = r.id AND x.locationTypeId = @locationTypeId
	WHERE r.resourceTypeId = @resourceTypeId
	ORDER BY r.name;
END
GO

-- Stored procedures: inventory aggregates
CREATE PROCEDURE SelectAggregateInventoryByResourceTypeAndCounty
	@resourceTypeId int,
	@countyIds nvarchar(4000) = NULL,
	@distance float = NULL,
	@cityId int = NULL,
	@distance2 float = NULL,
	@latitude float = NULL,
	@longitude float = NULL
AS
BEGIN
	SET NOCOUNT ON;
	DECLARE @cityLatitude float;
	DECLARE @cityLongitude float;
	SET @cityLatitude = (SELECT latitude FROM City WHERE id = @cityId);
	SET @cityLongitude = (SELECT longitude FROM City WHERE id = @cityId);
	SELECT r.id, r.name, r.unitCode, u.abbreviation AS unitAbbreviation
	FROM Resource r
	LEFT JOIN Unit u ON u.code = r.unitCode
	WHERE r.resourceTypeId = @resourceTypeId AND r.isActive = 1
	ORDER BY r.name;
	SELECT d.id, d.id AS dataDescriptorId, d.inputLabel, d.outputLabel, ISNULL(d.aggregateLabel, d.outputLabel) AS aggregateLabel, d.displayOrder, d.forEmergencyUseOnly
	FROM XrefResourceTypeDataDescriptor rd
	JOIN DataDescriptor d ON d.id = rd.dataDescriptorId
	WHERE rd.resourceTypeId = @resourceTypeId
	ORDER BY d.displayOrder, d.id;
	SELECT r.id, d.id AS dataDescriptorId, d.displayOrder AS DDDisplayOrder,
		CAST(ISNULL(SUM(f.value), 0) AS int) AS value,
		CAST(COUNT(f.locationId) AS int) AS locationCount,
		MAX(f.dateEntered) AS lastDateEntered
	FROM Resource r
	JOIN XrefResourceTypeDataDescriptor rd ON rd.resourceTypeId = r.resourceTypeId
	JOIN DataDescriptor d ON d.id = rd.dataDescriptorId
	LEFT JOIN (
		SELECT i.resourceId, i.dataDescriptorId, i.locationId, i.value, i.dateEntered
		FROM Inventory i
		JOIN Location l ON l.id = i.locationId
		WHERE i.value IS NOT NULL
		AND (ISNULL(@countyIds, '') = '' OR CHARINDEX(',' + CAST(l.countyId AS varchar(10)) + ',', ',' + @countyIds + ',') > 0)
		AND (@distance IS NULL OR @cityLatitude IS NULL OR @cityLongitude IS NULL
			OR 2 * 3959 * ASIN(SQRT(SQUARE(SIN(RADIANS(l.latitude - @cityLatitude) / 2)) + COS(RADIANS(@cityLatitude)) * COS(RADIANS(l.latitude)) * SQUARE(SIN(RADIANS(l.longitude - @cityLongitude) / 2)))) <= @distance)
		AND (@distance2 IS NULL OR @latitude IS NULL OR @longitude IS NULL
			OR 2 * 3959 * ASIN(SQRT(SQUARE(SIN(RADIANS(l.latitude - @latitude) / 2)) + COS(RADIANS(@latitude)) * COS(RADIANS(l.latitude)) * SQUARE(SIN(RADIANS(l.longitude - @longitude) / 2)))) <= @distance2)
	) f ON f.resourceId = r.id AND f.dataDescriptorId = d.id
	WHERE r.resourceTypeId = @resourceTypeId AND r.isActive = 1
	GROUP BY r.id, r.name, d.id, d.displayOrder
	ORDER BY r.name, d.displayOrder, d.id;
END
GO
CREATE PROCEDURE SelectAggregateInventoryByCounty
	@resourceTypeId int,
	@countyIds nvarchar(4000) = NULL,
	@distance float = NULL,
	@cityId int = NULL,
	@distance2 float = NULL,
	@latitude float = NULL,
	@longitude float = NULL
AS
BEGIN
	SET NOCOUNT ON;
	DECLARE @cityLatitude float;
	DECLARE @cityLongitude float;
	DECLARE @dataDescriptorId int;
	SET @cityLatitude = (SELECT latitude FROM City WHERE id = @cityId);
	SET @cityLongitude = (SELECT longitude FROM City WHERE id = @cityId);
	SET @dataDescriptorId = (SELECT TOP 1 d.id FROM XrefResourceTypeDataDescriptor rd JOIN DataDescriptor d ON d.id = rd.dataDescriptorId
		WHERE rd.resourceTypeId = @resourceTypeId ORDER BY d.displayOrder, d.id);
	SELECT r.id, r.name, r.unitCode, u.abbreviation AS unitAbbreviation
	FROM Resource r
	LEFT JOIN Unit u ON u.code = r.unitCode
	WHERE r.resourceTypeId = @resourceTypeId AND r.isActive = 1
	ORDER BY r.name;
	SELECT r.id AS resourceId, c.id AS countyId, c.name AS countyName, @dataDescriptorId AS dataDescriptorId,
		CAST(ISNULL(SUM(f.value), 0) AS int) AS value,
		CAST(COUNT(f.locationId) AS int) AS locationCount
	FROM Resource r
	CROSS JOIN County c
	LEFT JOIN (
		SELECT i.resourceId, i.locationId, l.countyId, i.value
		FROM Inventory i
		JOIN Location l ON l.id = i.locationId
		WHERE i.value IS NOT NULL AND i.dataDescriptorId = @dataDescriptorId
		AND (@distance IS NULL OR @cityLatitude IS NULL OR @cityLongitude IS NULL
			OR 2 * 3959 * ASIN(SQRT(SQUARE(SIN(RADIANS(l.latitude - @cityLatitude) / 2)) + COS(RADIANS(@cityLatitude)) * COS(RADIANS(l.latitude)) * SQUARE(SIN(RADIANS(l.longitude - @cityLongitude) / 2)))) <= @distance)
		AND (@distance2 IS NULL OR @latitude IS NULL OR @longitude IS NULL
			OR 2 * 3959 * ASIN(SQRT(SQUARE(SIN(RADIANS(l.latitude - @latitude) / 2)) + COS(RADIANS(@latitude)) * COS(RADIANS(l.latitude)) * SQUARE(SIN(RADIANS(l.longitude - @longitude) / 2)))) <= @distance2)
	) f ON f.resourceId = r.id AND f.countyId = c.id
	WHERE r.resourceTypeId = @resourceTypeId AND r.isActive = 1
	AND (ISNULL(@countyIds, '') = '' OR CHARINDEX(',' + CAST(c.id AS varchar(10)) + ',', ',' + @countyIds + ',') > 0)
	GROUP BY r.id, r.name, c.id, c.name
	ORDER BY r.name, c.name;
END
GO
CREATE PROCEDURE SelectAggregateInventoryPerCapitaByResourceType
	@resourceTypeId int,
	@countyIds nvarchar(4000) = NULL
AS
BEGIN
	SET NOCOUNT ON;
	DECLARE @population float;
	SET @population = (SELECT CAST(SUM(population) AS float) FROM County
		WHERE ISNULL(@countyIds, '') = '' OR CHARINDEX(',' + CAST(id AS varchar(10)) + ',', ',' + @countyIds + ',') > 0);
	SELECT r.id, r.name, r.unitCode, u.abbreviation AS unitAbbreviation
	FROM Resource r
	LEFT JOIN Unit u ON u.code = r.unitCode
	WHERE r.resourceTypeId = @resourceTypeId AND r.isActive = 1
	ORDER BY r.name;
	SELECT d.id, d.id AS dataDescriptorId, d.inputLabel, d.outputLabel, ISNULL(d.aggregateLabel, d.outputLabel) AS aggregateLabel, d.displayOrder, d.forEmergencyUseOnly
	FROM XrefResourceTypeDataDescriptor rd
	JOIN DataDescriptor d ON d.id = rd.dataDescriptorId
	WHERE rd.resourceTypeId = @resourceTypeId
	ORDER BY d.displayOrder, d.id;
	SELECT r.id, d.id AS dataDescriptorId, d.displayOrder AS DDDisplayOrder,
		CAST(ISNULL(SUM(f.value), 0) AS int) AS value,
		CAST(CASE WHEN @population > 0 THEN ISNULL(SUM(f.value), 0) * 1000.0 / @population END AS float) AS perCapita
	FROM Resource r
	JOIN XrefResourceTypeDataDescriptor rd ON rd.resourceTypeId = r.resourceTypeId
	JOIN DataDescriptor d ON d.id = rd.dataDescriptorId
	LEFT JOIN (
		SELECT i.resourceId, i.dataDescriptorId, i.value
		FROM Inventory i
		JOIN Location l ON l.id = i.locationId
		WHERE i.value IS NOT NULL
		AND (ISNULL(@countyIds, '') = '' OR CHARINDEX(',' + CAST(l.countyId AS varchar(10)) + ',', ',' + @countyIds + ',') > 0)
	) f ON f.resourceId = r.id AND f.dataDescriptorId = d.id
	WHERE r.resourceTypeId = @resourceTypeId AND r.isActive = 1
	GROUP BY r.id, r.name, d.id, d.displayOrder
	ORDER BY r.name, d.displayOrder, d.id;
END
GO
CREATE PROCEDURE SelectAggregateInventoryPerCapitaByCounty_variable
	@resourceTypeId int,
	@countyIds nvarchar(4000) = NULL
AS
BEGIN
	SET NOCOUNT ON;
	DECLARE @dataDescriptorId int;
	SET @dataDescriptorId = (SELECT TOP 1 d.id FROM XrefResourceTypeDataDescriptor rd JOIN DataDescriptor d ON d.id = rd.dataDescriptorId
		WHERE rd.resourceTypeId = @resourceTypeId ORDER BY d.displayOrder, d.id);
	SELECT r.id, r.name, r.unitCode, u.abbreviation AS unitAbbreviation
	FROM Resource r
	LEFT JOIN Unit u ON u.code = r.unitCode
	WHERE r.resourceTypeId = @resourceTypeId AND r.isActive = 1
	ORDER BY r.name;
	SELECT r.id AS resourceId, c.id AS countyId, c.name AS countyName, c.population, @dataDescriptorId AS dataDescriptorId,
		CAST(ISNULL(SUM(f.value), 0) AS int) AS value,
		CAST(CASE WHEN c.population > 0 THEN ISNULL(SUM(f.value), 0) * 1000.0 / c.population END AS float) AS perCapita
	FROM Resource r
	CROSS JOIN County c
	LEFT JOIN (
		SELECT i.resourceId, l.countyId, i.value
		FROM Inventory i
		JOIN Location l ON l.id = i.locationId
		WHERE i.value IS NOT NULL AND i.dataDescriptorId = @dataDescriptorId
	) f ON f.resourceId = r.id AND f.countyId = c.id
	WHERE r.resourceTypeId = @resourceTypeId AND r.isActive = 1
	AND (ISNULL(@countyIds, '') = '' OR CHARINDEX(',' + CAST(c.id AS varchar(10)) + ',', ',' + @countyIds + ',') > 0)
	GROUP BY r.id, r.name, c.id, c.name, c.population
	ORDER BY r.name, c.name;
END
GO

-- Stored procedures: inventory within a radius
CREATE PROCEDURE SelectDataDescriptorsByResource
	@resourceId int
AS
BEGIN
	SET NOCOUNT ON;
	SELECT s.id, s.dataDescriptorId, s.inputLabel, s.outputLabel, s.aggregateLabel, s.displayOrder, s.forEmergencyUseOnly,
		'dd' + CAST(s.slot AS varchar(10)) AS columnName
	FROM (
		SELECT d.id, d.id AS dataDescriptorId, d.inputLabel, d.outputLabel, d.aggregateLabel, d.displayOrder, d.forEmergencyUseOnly,
			(SELECT COUNT(*) FROM XrefResourceTypeDataDescriptor rd2 JOIN DataDescriptor d2 ON d2.id = rd2.dataDescriptorId
				WHERE rd2.resourceTypeId = rd.resourceTypeId
				AND (d2.displayOrder < d.displayOrder OR (d2.displayOrder = d.displayOrder AND d2.id < d.id))) + 1 AS slot
		FROM Resource r
		JOIN XrefResourceTypeDataDescriptor rd ON rd.resourceTypeId = r.resourceTypeId
		JOIN DataDescriptor d ON d.id = rd.dataDescriptorId
		WHERE r.id = @resourceId
	) s
	WHERE s.slot <= 8
	ORDER BY s.slot;
END
GO
CREATE PROCEDURE SelectInventoryWithinRadius2
	@resourceId int,
	@dataDescriptorId int = NULL,
	@countyIds nvarchar(4000) = NULL,
	@distance float = NULL,
	@cityId int = NULL,
	@latitude float = NULL OUTPUT,
	@longitude float = NULL OUTPUT
AS
BEGIN
	SET NOCOUNT ON;
	DECLARE @resourceTypeId int;
	SET @latitude = ISNULL((SELECT latitude FROM City WHERE id = @cityId), @latitude);
	SET @longitude = ISNULL((SELECT longitude FROM City WHERE id = @cityId), @longitude);
	SET @resourceTypeId = (SELECT resourceTypeId FROM Resource WHERE id = @resourceId);
	SELECT t.locationName, t.locationId, t.latitude, t.longitude, CAST(t.distance AS float) AS distance,
		CAST(MAX(CASE WHEN v.slot = 1 THEN v.value END) AS int) AS dd1,
		CAST(MAX(CASE WHEN v.slot = 2 THEN v.value END) AS int) AS dd2,
		CAST(MAX(CASE WHEN v.slot = 3 THEN v.value END) AS int) AS dd3,
		CAST(MAX(CASE WHEN v.slot = 4 THEN v.value END) AS int) AS dd4,
		CAST(MAX(CASE WHEN v.slot = 5 THEN v.value END) AS int) AS dd5,
		CAST(MAX(CASE WHEN v.slot = 6 THEN v.value END) AS int) AS dd6,
		CAST(MAX(CASE WHEN v.slot = 7 THEN v.value END) AS int) AS dd7,
		CAST(MAX(CASE WHEN v.slot = 8 THEN v.value END) AS int) AS dd8,
		t.address, t.cityName, t.countyName,
		CAST(MAX(CASE WHEN v.dataDescriptorId = @dataDescriptorId THEN v.value END) AS int) AS value
	FROM (
		SELECT l.id AS locationId, l.name AS locationName, l.latitude, l.longitude, l.address, l.countyId, ci.name AS cityName, co.name AS countyName,
			2 * 3959 * ASIN(SQRT(SQUARE(SIN(RADIANS(l.latitude - @latitude) / 2)) + COS(RADIANS(@latitude)) * COS(RADIANS(l.latitude)) * SQUARE(SIN(RADIANS(l.longitude - @longitude) / 2)))) AS distance
		FROM Location l
		LEFT JOIN City ci ON ci.id = l.cityId
		LEFT JOIN County co ON co.id = l.countyId
		WHERE EXISTS (SELECT 1 FROM Inventory i WHERE i.locationId = l.id AND i.resourceId = @resourceId AND i.value IS NOT NULL)
	) t
	LEFT JOIN (
		SELECT i.locationId, i.dataDescriptorId, i.value,
			(SELECT COUNT(*) FROM XrefResourceTypeDataDescriptor rd2 JOIN DataDescriptor d2 ON d2.id = rd2.dataDescriptorId
				WHERE rd2.resourceTypeId = @resourceTypeId
				AND (d2.displayOrder < d.displayOrder OR (d2.displayOrder = d.displayOrder AND d2.id < d.id))) + 1 AS slot
		FROM Inventory i
		JOIN XrefResourceTypeDataDescriptor rd ON rd.dataDescriptorId = i.dataDescriptorId AND rd.resourceTypeId = @resourceTypeId
		JOIN DataDescriptor d ON d.id = i.dataDescriptorId
		WHERE i.resourceId = @resourceId
	) v ON v.locationId = t.locationId
	WHERE (ISNULL(@countyIds, '') = '' OR CHARINDEX(',' + CAST(t.countyId AS varchar(10)) + ',', ',' + @countyIds + ',') > 0)
	AND (@latitude IS NULL OR @longitude IS NULL OR @distance IS NULL OR t.distance <= @distance)
	GROUP BY t.locationId, t.locationName, t.latitude, t.longitude, t.distance, t.address, t.cityName, t.countyName
	ORDER BY t.distance, t.locationName;
END
GO

-- Seed data: roles, organization, administrator
SET IDENTITY_INSERT Role ON;
INSERT INTO Role (id, name, type, privilegeLevel) VALUES (1002, 'Admin', 'input', 256);
INSERT INTO Role (id, name, type, privilegeLevel) VALUES (1003, 'DataManager', 'input', 128);
INSERT INTO Role (id, name, type, privilegeLevel) VALUES (1004, 'DataEnterer', 'input', 64);
INSERT INTO Role (id, name, type, privilegeLevel) VALUES (1007, 'OutputAdmin', 'output', 256);
INSERT INTO Role (id, name, type, privilegeLevel) VALUES (1008, 'SeniorPlanner', 'output', 128);
INSERT INTO Role (id, name, type, privilegeLevel) VALUES (1009, 'ResponseDirector', 'output', 64);
INSERT INTO Role (id, name, type, privilegeLevel) VALUES (1010, 'ExternalVIP', 'output', 32);
SET IDENTITY_INSERT Role OFF;
GO
SET IDENTITY_INSERT Organization ON;
INSERT INTO Organization (id, name, isDataEnterer, isResourceOwner) VALUES (1, 'State Emergency Management Agency', 1, 1);
SET IDENTITY_INSERT Organization OFF;
GO
SET IDENTITY_INSERT [User] ON;
INSERT INTO [User] (id, name, email, telephone, fax, mailingAddress, mailingAddress2, mailingCity, mailingState, mailingZip, credName, credPass, organizationId, isActiveRecord, usesDemoData)
VALUES (1, 'Administrator', 'admin@resin.example', NULL, NULL, NULL, NULL, NULL, NULL, NULL, 'admin', '19-A2-85-41-44-B6-3A-8F-76-17-A6-F2-25-01-9B-12', 1, 1, 0);
SET IDENTITY_INSERT [User] OFF;
GO
INSERT INTO XrefUserRole (userId, roleId) VALUES (1, 1002);
INSERT INTO XrefUserRole (userId, roleId) VALUES (1, 1003);
INSERT INTO XrefUserRole (userId, roleId) VALUES (1, 1004);
INSERT INTO XrefUserRole (userId, roleId) VALUES (1, 1007);
INSERT INTO XrefUserRole (userId, roleId) VALUES (1, 1008);
INSERT INTO XrefUserRole (userId, roleId) VALUES (1, 1009);
INSERT INTO XrefUserRole (userId, roleId) VALUES (1, 1010);
GO

-- Seed data: places
SET IDENTITY_INSERT State ON;
INSERT INTO State (id, name) VALUES (1, 'Massachusetts');
INSERT INTO State (id, name) VALUES (2, 'New Hampshire');
INSERT INTO State (id, name) VALUES (3, 'Rhode Island');
SET IDENTITY_INSERT State OFF;
GO
SET IDENTITY_INSERT County ON;
INSERT INTO County (id, name, code, stateId, population, latitude, longitude, minX, maxX, minY, maxY) VALUES (1, 'Middlesex', '25017', 1, 1465396, 42.486, -71.392, -71.899, -71.02, 42.157, 42.737);
INSERT INTO County (id, name, code, stateId, population, latitude, longitude, minX, maxX, minY, maxY) VALUES (2, 'Suffolk', '25025', 1, 689807, 42.332, -71.073, -71.191, -70.923, 42.228, 42.433);
INSERT INTO County (id, name, code, stateId, population, latitude, longitude, minX, maxX, minY, maxY) VALUES (3, 'Norfolk', '25021', 1, 650308, 42.17, -71.18, -71.5, -70.852, 41.999, 42.348);
INSERT INTO County (id, name, code, stateId, population, latitude, longitude, minX, maxX, minY, maxY) VALUES (4, 'Essex', '25009', 1, 723419, NULL, NULL, NULL, NULL, NULL, NULL);
SET IDENTITY_INSERT County OFF;
GO
SET IDENTITY_INSERT City ON;
INSERT INTO City (id, name, latitude, longitude) VALUES (1, 'Boston', 42.3601, -71.0589);
INSERT INTO City (id, name, latitude, longitude) VALUES (2, 'Cambridge', 42.3736, -71.1097);
INSERT INTO City (id, name, latitude, longitude) VALUES (3, 'Lowell', 42.6334, -71.3162);
INSERT INTO City (id, name, latitude, longitude) VALUES (4, 'Quincy', 42.2529, -71.0023);
INSERT INTO City (id, name, latitude, longitude) VALUES (5, 'Salem', 42.5195, -70.8967);
SET IDENTITY_INSERT City OFF;
GO
INSERT INTO ZipCode (code, latitude, longitude) VALUES ('01852', 42.6318, -71.304);
INSERT INTO ZipCode (code, latitude, longitude) VALUES ('01970', 42.513, -70.902);
INSERT INTO ZipCode (code, latitude, longitude) VALUES ('02108', 42.3576, -71.0684);
INSERT INTO ZipCode (code, latitude, longitude) VALUES ('02139', 42.3647, -71.1042);
INSERT INTO ZipCode (code, latitude, longitude) VALUES ('02169', 42.2496, -71.0026);
GO

-- Seed data: location types, units, inventory classes, data descriptors, resource types, resources
SET IDENTITY_INSERT LocationType ON;
INSERT INTO LocationType (id, name) VALUES (1, 'Hospital');
INSERT INTO LocationType (id, name) VALUES (2, 'Fire Station');
INSERT INTO LocationType (id, name) VALUES (3, 'Emergency Shelter');
SET IDENTITY_INSERT LocationType OFF;
GO
INSERT INTO Unit (code, name, abbreviation) VALUES ('EA', 'Each', 'ea');
INSERT INTO Unit (code, name, abbreviation) VALUES ('BED', 'Bed', 'bed');
INSERT INTO Unit (code, name, abbreviation) VALUES ('PER', 'Person', 'pers');
INSERT INTO Unit (code, name, abbreviation) VALUES ('GAL', 'Gallon', 'gal');
GO
SET IDENTITY_INSERT InventoryClass ON;
INSERT INTO InventoryClass (id, name) VALUES (1, 'Equipment');
INSERT INTO InventoryClass (id, name) VALUES (2, 'Facility');
INSERT INTO InventoryClass (id, name) VALUES (3, 'Personnel');
SET IDENTITY_INSERT InventoryClass OFF;
GO
SET IDENTITY_INSERT DataDescriptor ON;
INSERT INTO DataDescriptor (id, inputLabel, outputLabel, aggregateLabel, displayOrder, forEmergencyUseOnly) VALUES (1001, 'Quantity on hand', 'Quantity', 'Total Quantity', 10, 0);
INSERT INTO DataDescriptor (id, inputLabel, outputLabel, aggregateLabel, displayOrder, forEmergencyUseOnly) VALUES (1002, 'Total capacity', 'Capacity', 'Total Capacity', 20, 0);
INSERT INTO DataDescriptor (id, inputLabel, outputLabel, aggregateLabel, displayOrder, forEmergencyUseOnly) VALUES (1003, 'Number on staff', 'On Staff', 'Total On Staff', 30, 0);
INSERT INTO DataDescriptor (id, inputLabel, outputLabel, aggregateLabel, displayOrder, forEmergencyUseOnly) VALUES (1004, 'Number available now', 'Available Now', 'Total Available Now', 40, 1);
INSERT INTO DataDescriptor (id, inputLabel, outputLabel, aggregateLabel, displayOrder, forEmergencyUseOnly) VALUES (1005, 'Number in use', 'In Use', 'Total In Use', 50, 1);
INSERT INTO DataDescriptor (id, inputLabel, outputLabel, aggregateLabel, displayOrder, forEmergencyUseOnly) VALUES (1006, 'Number occupied', 'Occupied', 'Total Occupied', 60, 1);
INSERT INTO DataDescriptor (id, inputLabel, outputLabel, aggregateLabel, displayOrder, forEmergencyUseOnly) VALUES (1007, 'Operational (yes/no)', 'Operational', 'Number Operational', 70, 0);
SET IDENTITY_INSERT DataDescriptor OFF;
GO
INSERT INTO XrefInventoryClassDataDescriptor (inventoryClassId, dataDescriptorId) VALUES (1, 1001);
INSERT INTO XrefInventoryClassDataDescriptor (inventoryClassId, dataDescriptorId) VALUES (1, 1004);
INSERT INTO XrefInventoryClassDataDescriptor (inventoryClassId, dataDescriptorId) VALUES (1, 1005);
INSERT INTO XrefInventoryClassDataDescriptor (inventoryClassId, dataDescriptorId) VALUES (2, 1002);
INSERT INTO XrefInventoryClassDataDescriptor (inventoryClassId, dataDescriptorId) VALUES (2, 1006);
INSERT INTO XrefInventoryClassDataDescriptor (inventoryClassId, dataDescriptorId) VALUES (2, 1007);
INSERT INTO XrefInventoryClassDataDescriptor (inventoryClassId, dataDescriptorId) VALUES (3, 1003);
INSERT INTO XrefInventoryClassDataDescriptor (inventoryClassId, dataDescriptorId) VALUES (3, 1004);
GO
SET IDENTITY_INSERT ResourceType ON;
INSERT INTO ResourceType (id, name, inventoryClassId, reportFrequency, displayOrder) VALUES (1, 'Medical Equipment', 1, 30, 10);
INSERT INTO ResourceType (id, name, inventoryClassId, reportFrequency, displayOrder) VALUES (2, 'Vehicles', 1, 30, 20);
INSERT INTO ResourceType (id, name, inventoryClassId, reportFrequency, displayOrder) VALUES (3, 'Shelter Facilities', 2, 7, 30);
INSERT INTO ResourceType (id, name, inventoryClassId, reportFrequency, displayOrder) VALUES (4, 'Medical Personnel', 3, 7, 40);
SET IDENTITY_INSERT ResourceType OFF;
GO
INSERT INTO XrefResourceTypeDataDescriptor (resourceTypeId, dataDescriptorId) VALUES (1, 1001);
INSERT INTO XrefResourceTypeDataDescriptor (resourceTypeId, dataDescriptorId) VALUES (1, 1004);
INSERT INTO XrefResourceTypeDataDescriptor (resourceTypeId, dataDescriptorId) VALUES (1, 1005);
INSERT INTO XrefResourceTypeDataDescriptor (resourceTypeId, dataDescriptorId) VALUES (2, 1001);
INSERT INTO XrefResourceTypeDataDescriptor (resourceTypeId, dataDescriptorId) VALUES (2, 1004);
INSERT INTO XrefResourceTypeDataDescriptor (resourceTypeId, dataDescriptorId) VALUES (2, 1005);
INSERT INTO XrefResourceTypeDataDescriptor (resourceTypeId, dataDescriptorId) VALUES (3, 1002);
INSERT INTO XrefResourceTypeDataDescriptor (resourceTypeId, dataDescriptorId) VALUES (3, 1006);
INSERT INTO XrefResourceTypeDataDescriptor (resourceTypeId, dataDescriptorId) VALUES (3, 1007);
INSERT INTO XrefResourceTypeDataDescriptor (resourceTypeId, dataDescriptorId) VALUES (4, 1003);
INSERT INTO XrefResourceTypeDataDescriptor (resourceTypeId, dataDescriptorId) VALUES (4, 1004);
GO
SET IDENTITY_INSERT Resource ON;
INSERT INTO Resource (id, name, resourceTypeId, unitCode, isActive) VALUES (1, 'Ventilators', 1, 'EA', 1);
INSERT INTO Resource (id, name, resourceTypeId, unitCode, isActive) VALUES (2, 'Defibrillators', 1, 'EA', 1);
INSERT INTO Resource (id, name, resourceTypeId, unitCode, isActive) VALUES (3, 'Oxygen Cylinders', 1, 'EA', 1);
INSERT INTO Resource (id, name, resourceTypeId, unitCode, isActive) VALUES (4, 'Ambulances', 2, 'EA', 1);
INSERT INTO Resource (id, name, resourceTypeId, unitCode, isActive) VALUES (5, 'Fire Engines', 2, 'EA', 1);
INSERT INTO Resource (id, name, resourceTypeId, unitCode, isActive) VALUES (6, 'General Shelter Space', 3, 'BED', 1);
INSERT INTO Resource (id, name, resourceTypeId, unitCode, isActive) VALUES (7, 'Special Needs Shelter Space', 3, 'BED', 1);
INSERT INTO Resource (id, name, resourceTypeId, unitCode, isActive) VALUES (8, 'Physicians', 4, 'PER', 1);
INSERT INTO Resource (id, name, resourceTypeId, unitCode, isActive) VALUES (9, 'Nurses', 4, 'PER', 1);
INSERT INTO Resource (id, name, resourceTypeId, unitCode, isActive) VALUES (10, 'Paramedics', 4, 'PER', 1);
SET IDENTITY_INSERT Resource OFF;
GO
INSERT INTO XrefLocationTypeResource (locationTypeId, resourceId) VALUES (1, 1);
INSERT INTO XrefLocationTypeResource (locationTypeId, resourceId) VALUES (1, 2);
INSERT INTO XrefLocationTypeResource (locationTypeId, resourceId) VALUES (1, 3);
INSERT INTO XrefLocationTypeResource (locationTypeId, resourceId) VALUES (1, 4);
INSERT INTO XrefLocationTypeResource (locationTypeId, resourceId) VALUES (1, 8);
INSERT INTO XrefLocationTypeResource (locationTypeId, resourceId) VALUES (1, 9);
INSERT INTO XrefLocationTypeResource (locationTypeId, resourceId) VALUES (1, 10);
INSERT INTO XrefLocationTypeResource (locationTypeId, resourceId) VALUES (2, 2);
INSERT INTO XrefLocationTypeResource (locationTypeId, resourceId) VALUES (2, 4);
INSERT INTO XrefLocationTypeResource (locationTypeId, resourceId) VALUES (2, 5);
INSERT INTO XrefLocationTypeResource (locationTypeId, resourceId) VALUES (2, 10);
INSERT INTO XrefLocationTypeResource (locationTypeId, resourceId) VALUES (3, 6);
INSERT INTO XrefLocationTypeResource (locationTypeId, resourceId) VALUES (3, 7);
INSERT INTO XrefLocationTypeResource (locationTypeId, resourceId) VALUES (3, 9);
GO

-- Seed data: demo locations
SET IDENTITY_INSERT Location ON;
INSERT INTO Location (id, name, locationTypeId, address, cityId, stateId, zipCode, countyId, latitude, longitude, contactName, contactPhoneNumber, contactFaxNUmber, contactEmail, isActive, dataEntryOrganizationId, resourceOwnerOrganizationId)
VALUES (1, 'Boston General Hospital', 1, '55 Fruit Street', 1, 1, '02108', 2, 42.3626, -71.0685, 'Emergency Desk', '617-555-0100', '617-555-0101', 'emergency@bgh.example.org', 1, 1, 1);
INSERT INTO Location (id, name, locationTypeId, address, cityId, stateId, zipCode, countyId, latitude, longitude, contactName, contactPhoneNumber, contactFaxNUmber, contactEmail, isActive, dataEntryOrganizationId, resourceOwnerOrganizationId)
VALUES (2, 'Cambridge Fire Station 1', 2, '491 Broadway', 2, 1, '02139', 1, 42.3706, -71.1083, 'Duty Officer', '617-555-0200', NULL, 'station1@fire.example.org', 1, 1, 1);
SET IDENTITY_INSERT Location OFF;
GO

-- Seed data: reports
SET IDENTITY_INSERT ReportCategory ON;
INSERT INTO ReportCategory (id, name) VALUES (1, 'Locations and Resources');
INSERT INTO ReportCategory (id, name) VALUES (2, 'Inventory');
INSERT INTO ReportCategory (id, name) VALUES (3, 'Maps');
SET IDENTITY_INSERT ReportCategory OFF;
GO
SET IDENTITY_INSERT Report ON;
INSERT INTO Report (id, name, description, fileName, isInHtmlFormat, isInExcelFormat, displayOrder, minimumRoleId, reportCategoryId)
VALUES (1, 'Location List', 'Locations and, for the ones chosen, their inventory.', 'LocationList.aspx', 1, 1, 10, 1009, 1);
INSERT INTO Report (id, name, description, fileName, isInHtmlFormat, isInExcelFormat, displayOrder, minimumRoleId, reportCategoryId)
VALUES (2, 'Resource List', 'Resource types with their resources and data descriptors.', 'ResourceList.aspx', 1, 1, 20, 1007, 1);
INSERT INTO Report (id, name, description, fileName, isInHtmlFormat, isInExcelFormat, displayOrder, minimumRoleId, reportCategoryId)
VALUES (3, 'Resource Location Assignments', 'The resources each location type holds.', 'ResourceLocationAssignments.aspx', 1, 1, 30, 1008, 1);
INSERT INTO Report (id, name, description, fileName, isInHtmlFormat, isInExcelFormat, displayOrder, minimumRoleId, reportCategoryId)
VALUES (4, 'Inventory Aggregate', 'Inventory totals by resource, for chosen counties and radii.', 'InventoryAggregate.aspx', 1, 0, 10, 1009, 2);
INSERT INTO Report (id, name, description, fileName, isInHtmlFormat, isInExcelFormat, displayOrder, minimumRoleId, reportCategoryId)
VALUES (5, 'Inventory Aggregate by County', 'Inventory totals by resource and county.', 'InventoryAggregateByCounty.aspx', 1, 0, 20, 1009, 2);
INSERT INTO Report (id, name, description, fileName, isInHtmlFormat, isInExcelFormat, displayOrder, minimumRoleId, reportCategoryId)
VALUES (6, 'Inventory Aggregate per Capita', 'Inventory totals by resource per 1,000 people of the chosen counties.', 'InventoryAggregatePerCapita.aspx', 1, 0, 30, 1008, 2);
INSERT INTO Report (id, name, description, fileName, isInHtmlFormat, isInExcelFormat, displayOrder, minimumRoleId, reportCategoryId)
VALUES (7, 'Inventory Aggregate per Capita by County', 'Inventory totals by resource and county per 1,000 people.', 'InventoryAggregatePerCapitaByCounty.aspx', 1, 0, 40, 1008, 2);
INSERT INTO Report (id, name, description, fileName, isInHtmlFormat, isInExcelFormat, displayOrder, minimumRoleId, reportCategoryId)
VALUES (8, 'Inventory within Radius', 'Inventory of a resource at the locations within a distance of a city or point.', 'InventoryWithinRadius.aspx', 1, 0, 50, 1010, 2);
INSERT INTO Report (id, name, description, fileName, isInHtmlFormat, isInExcelFormat, displayOrder, minimumRoleId, reportCategoryId)
VALUES (9, 'Inventory within Radius Map', 'Map of the locations within a distance of a city or point holding a resource.', 'InventoryWithinRadiusMap.aspx', 1, 0, 10, 1010, 3);
INSERT INTO Report (id, name, description, fileName, isInHtmlFormat, isInExcelFormat, displayOrder, minimumRoleId, reportCategoryId)
VALUES (10, 'Inventory by County Map', 'Thematic map of a resource''s inventory by county.', 'InventoryAggregateByCountyMap.aspx', 1, 0, 20, 1009, 3);
SET IDENTITY_INSERT Report OFF;
GO

