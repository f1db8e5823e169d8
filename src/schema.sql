-- Tables that MySQL.cs reads and writes.
CREATE TABLE IF NOT EXISTS princeCouples (
    couples_ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    saison VARCHAR(20) NOT NULL,
    image_adult VARCHAR(255),
    image_kids VARCHAR(255),
    adult_1 VARCHAR(100),
    adult_1_surname VARCHAR(100),
    adult_1_number INT NOT NULL,
    adult_2 VARCHAR(100),
    adult_2_surname VARCHAR(100),
    adult_2_number INT NOT NULL,
    kids_1 VARCHAR(100),
    kids_1_surname VARCHAR(100),
    kids_1_number INT,
    kids_2 VARCHAR(100),
    kids_2_surname VARCHAR(100),
    kids_2_number INT,
    created TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE IF NOT EXISTS galleries (
    title VARCHAR(255),
    folder VARCHAR(255),
    previewImage VARCHAR(255),
    season VARCHAR(20),
    created TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP
);
