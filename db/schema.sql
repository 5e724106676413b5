-- The tables and columns that the service's SQL names, typed as its readers cast them.

CREATE TABLE RoleUser (
    id INTEGER PRIMARY KEY,
    name_role TEXT NOT NULL
);
INSERT INTO RoleUser (id, name_role) VALUES (1, 'ADMINISTRATEUR'), (2, 'OPERATEUR'), (3, 'CLIENT');

CREATE TABLE Utilisateur (
    id SERIAL PRIMARY KEY,
    email TEXT NOT NULL,
    name TEXT NOT NULL,
    forname TEXT NOT NULL,
    sexe TEXT NOT NULL,
    mobile TEXT NOT NULL,
    password TEXT,
    id_role INTEGER NOT NULL,
    enabled BOOLEAN NOT NULL DEFAULT TRUE
);

CREATE TABLE Token (
    token TEXT NOT NULL,
    id_user INTEGER NOT NULL,
    expires TIMESTAMP NOT NULL
);

CREATE TABLE Client (
    id SERIAL PRIMARY KEY,
    name TEXT NOT NULL,
    raison_social TEXT NOT NULL,
    numero_address TEXT NOT NULL,
    address TEXT NOT NULL,
    address2 TEXT NOT NULL,
    code TEXT NOT NULL,
    city TEXT NOT NULL,
    country TEXT NOT NULL,
    latitude NUMERIC NOT NULL,
    longitude NUMERIC NOT NULL,
    data_base TEXT NOT NULL,
    detection BOOLEAN NOT NULL,
    enabled BOOLEAN NOT NULL,
    date_creation TIMESTAMP NOT NULL,
    configuration_filtre TEXT NOT NULL,
    config_photo TEXT NOT NULL
);

CREATE TABLE Client_Utilisateur (
    id_client INTEGER NOT NULL,
    id_user INTEGER NOT NULL
);

CREATE TABLE Prestation (
    id SERIAL PRIMARY KEY,
    name TEXT NOT NULL,
    enabled BOOLEAN NOT NULL
);

CREATE TABLE Client_Prestation (
    id_client INTEGER NOT NULL,
    id_prestation INTEGER NOT NULL
);

CREATE TABLE Support (
    id SERIAL PRIMARY KEY,
    name TEXT NOT NULL,
    enabled BOOLEAN NOT NULL
);

-- Labels as Npgsql writes the StatutChantier members; ids equal to their numbers.
CREATE TYPE statut_chantier AS ENUM ('demander', 'attribuer', 'demarrer', 'realiser', 'valider', 'annuler');
CREATE TABLE TypeStatut (
    id INTEGER PRIMARY KEY,
    name statut_chantier NOT NULL
);
INSERT INTO TypeStatut (id, name) VALUES
    (1, 'demander'), (2, 'attribuer'), (3, 'demarrer'), (4, 'realiser'), (5, 'valider'), (6, 'annuler');

CREATE TABLE TypePhoto (
    id INTEGER PRIMARY KEY,
    name TEXT NOT NULL
);
INSERT INTO TypePhoto (id, name) VALUES (1, 'detection'), (2, 'before'), (3, 'after');

CREATE TABLE Chantier (
    id SERIAL PRIMARY KEY,
    name TEXT NOT NULL,
    numero_address TEXT NOT NULL,
    address TEXT NOT NULL,
    address2 TEXT NOT NULL,
    quartier TEXT NOT NULL,
    code TEXT NOT NULL,
    city TEXT NOT NULL,
    country TEXT NOT NULL,
    latitude DOUBLE PRECISION NOT NULL,
    longitude DOUBLE PRECISION NOT NULL,
    commentaire TEXT,
    id_client INTEGER NOT NULL,
    id_operateur INTEGER,
    created_by INTEGER NOT NULL,
    created_at TIMESTAMP NOT NULL,
    finish_at TIMESTAMP,
    detection BOOLEAN NOT NULL,
    statut INTEGER NOT NULL,
    surface REAL,
    surface_treat REAL
);

CREATE TABLE Photo (
    id SERIAL PRIMARY KEY,
    type INTEGER NOT NULL,
    path_file TEXT NOT NULL,
    id_chantier INTEGER NOT NULL
);

CREATE TABLE Chantier_Prestation (
    id_chantier INTEGER NOT NULL,
    id_prestation INTEGER NOT NULL
);

CREATE TABLE Chantier_Naturesurface (
    id_chantier INTEGER NOT NULL,
    id_nature_surface INTEGER NOT NULL
);

CREATE TABLE Contrat_Minodex (
    id SERIAL PRIMARY KEY,
    created_at TIMESTAMP NOT NULL,
    updated_at TIMESTAMP NOT NULL,
    numero_adress TEXT NOT NULL,
    address TEXT NOT NULL,
    address2_compl TEXT NOT NULL,
    latitude DOUBLE PRECISION NOT NULL,
    longitude DOUBLE PRECISION NOT NULL,
    social_reason TEXT NOT NULL,
    file_pdf TEXT NOT NULL,
    numero_contract INTEGER NOT NULL,
    id_type_contract INTEGER NOT NULL,
    quantity INTEGER NOT NULL,
    id_type_habitation INTEGER NOT NULL,
    amount DOUBLE PRECISION NOT NULL,
    treatment BOOLEAN NOT NULL,
    treatment_at TEXT NOT NULL,
    ref_painting_city TEXT NOT NULL,
    ref_painting_renvotia TEXT NOT NULL,
    commentaire TEXT NOT NULL,
    district INTEGER NOT NULL,
    client_name TEXT NOT NULL,
    shop_name TEXT NOT NULL,
    enabled BOOLEAN NOT NULL,
    photo TEXT NOT NULL
);
