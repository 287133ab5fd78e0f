-- Stand-in for the source site's SQL Server database: its tables and columns as the plug-in's SQL
-- names them, in their plainest form, for SQLite. Tests load it into a new file before adding rows.
CREATE TABLE umbracoNode (id INTEGER PRIMARY KEY, parentID INTEGER, path TEXT, text TEXT,
    nodeObjectType TEXT COLLATE NOCASE, uniqueID TEXT COLLATE NOCASE, createDate DATETIME);
CREATE TABLE umbracoRelation (id INTEGER PRIMARY KEY, parentId INTEGER, childId INTEGER, comment TEXT);
CREATE TABLE umbracoLanguage (id INTEGER PRIMARY KEY, languageISOCode TEXT);
CREATE TABLE cmsContentType (pk INTEGER PRIMARY KEY, nodeId INTEGER, alias TEXT, masterContentType INTEGER);
CREATE TABLE cmsContentTypeAllowedContentType (nodeId INTEGER, parentContentTypeId INTEGER);
CREATE TABLE cmsContentType2ContentType (parentContentTypeId INTEGER, childContentTypeId INTEGER);
CREATE TABLE cmsPropertyType (id INTEGER PRIMARY KEY, contentTypeId INTEGER, alias TEXT, propertyEditorAlias TEXT, dataTypeId INTEGER);
CREATE TABLE cmsPropertyData (id INTEGER PRIMARY KEY, contentNodeId INTEGER, propertytypeid INTEGER,
    dataInt INTEGER, dataNvarchar TEXT, dataNtext TEXT, xmlValue TEXT);
CREATE TABLE cmsDataType (pk INTEGER PRIMARY KEY, nodeId INTEGER, propertyEditorAlias TEXT, dbType TEXT);
CREATE TABLE cmsDataTypePreValues (id INTEGER PRIMARY KEY, datatypeNodeId INTEGER, value TEXT);
CREATE TABLE cmsContentXml (nodeId INTEGER PRIMARY KEY, xml TEXT);
CREATE TABLE cmsContent (pk INTEGER PRIMARY KEY, nodeId INTEGER, contentType TEXT, templateId INTEGER);
CREATE TABLE cmsDocument (nodeId INTEGER, versionId TEXT, published INTEGER, newest INTEGER, templateId INTEGER);
CREATE TABLE cmsContentVersion (id INTEGER PRIMARY KEY, contentId INTEGER, versionId TEXT, versionDate DATETIME, [current] INTEGER);
CREATE TABLE cmsDocumentVersion (id INTEGER PRIMARY KEY, versionId TEXT);
CREATE TABLE cmsMember (nodeId INTEGER PRIMARY KEY, LoginName TEXT);
CREATE TABLE cmsMember2MemberGroup (Member INTEGER, MemberGroup INTEGER);
CREATE TABLE cmsLanguageText (pk INTEGER PRIMARY KEY, id INTEGER, languageId INTEGER, text TEXT, parent INTEGER, value TEXT);
