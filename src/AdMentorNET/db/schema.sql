-- Tables of the ad server, as the code reads and writes them. Dates compared as text are VARCHAR(10) "yyyy-MM-dd".
CREATE TABLE a_users (
	fldAuto INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
	name VARCHAR(50) NOT NULL,
	pwd VARCHAR(50) NOT NULL,
	admin TINYINT NOT NULL DEFAULT 0,
	emailaddress VARCHAR(100),
	fullname VARCHAR(100)
);

CREATE TABLE a_zone (
	zoneid INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
	zonename VARCHAR(100),
	descr VARCHAR(255)
);

CREATE TABLE a_adposition (
	adposid INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
	name VARCHAR(100),
	defaultbanner INT NOT NULL DEFAULT 0
);

CREATE TABLE a_banner (
	bannerid INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
	name VARCHAR(100),
	redirurl VARCHAR(255),
	gifurl VARCHAR(255),
	alttext VARCHAR(255),
	weight INT NOT NULL DEFAULT 1,
	showcount INT NOT NULL DEFAULT 0,
	clickcount INT NOT NULL DEFAULT 0,
	maxclicks INT NOT NULL DEFAULT 0,
	maximpressions INT NOT NULL DEFAULT 0,
	validfromdate VARCHAR(10),
	validtodate VARCHAR(10),
	adpos_id INT NOT NULL,
	advid INT NOT NULL,
	ishtml TINYINT NOT NULL DEFAULT 0,
	htmlcode TEXT,
	cantrackclicks TINYINT NOT NULL DEFAULT 1
);

CREATE TABLE a_banzone (
	bannerid INT NOT NULL,
	zoneid INT NOT NULL,
	PRIMARY KEY (bannerid, zoneid)
);

CREATE TABLE a_bannerstats (
	fldAuto INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
	bannerid INT NOT NULL,
	datum VARCHAR(10) NOT NULL,
	showcount INT NOT NULL DEFAULT 0,
	clickcount INT NOT NULL DEFAULT 0
);

CREATE TABLE a_traceclicks (
	fldAuto INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
	bannerid INT NOT NULL,
	page VARCHAR(255),
	dt DATETIME,
	ip VARCHAR(20)
);

-- The first administrator, password "admin" (stored as "salt:hash", see AdMentorUser.HashPassword); change it
-- under "My account".
INSERT INTO a_users (name, pwd, admin, emailaddress, fullname) VALUES ('admin', '/NF3/c80QFkqj/S/:DM+h6o332zzbYGU3KCxAsCCjnpI=', 1, '', 'Administrator');
