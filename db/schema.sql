-- Tabelas que a camada de negócio (src/BLL) lê e escreve, em PostgreSQL.

CREATE TABLE utilizadores (
    username      text PRIMARY KEY,
    password      text NOT NULL,          -- gestUsers.Hash(password, "SHA1"): "XX-XX-..." sobre os bytes UTF-16
    nome          text,
    cargo         text,                   -- Operador, Administrador, Estafeta, Cliente
    filial        text,
    filialexterna boolean NOT NULL DEFAULT false,
    email         text,
    contacto      text,
    telefone      text,
    morada        text,
    codigo_postal text,
    localidade    text,
    pais          text,
    datalogin     timestamp
);
