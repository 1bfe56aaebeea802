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

CREATE TABLE viaturas (
    matricula text PRIMARY KEY,
    descricao text,
    kms       integer NOT NULL DEFAULT 0,
    ativa     boolean NOT NULL DEFAULT true
);

CREATE TABLE postos_abastecimento (
    codigo text PRIMARY KEY,
    nome   text
);

CREATE TABLE abastecimentos (
    id           serial PRIMARY KEY,
    viatura      text,
    kms          integer NOT NULL,
    valor        numeric(12,2) NOT NULL,
    litros       numeric(12,2) NOT NULL,
    valoradblue  numeric(12,2) NOT NULL,
    litrosadblue numeric(12,2) NOT NULL,
    posto        text,
    operador     text,
    data         timestamp NOT NULL DEFAULT now()
);

CREATE TABLE uso_viaturas (
    id       serial PRIMARY KEY,
    viatura  text,
    estafeta text,
    kms      integer NOT NULL,
    data     timestamp NOT NULL
);

CREATE SEQUENCE recolhas_numero START 100000;

CREATE TABLE recolhas (
    recolha             text PRIMARY KEY DEFAULT nextval('recolhas_numero')::text,
    cliente             text,
    referencia          text,
    data                timestamp NOT NULL DEFAULT now(),
    datarecolhapedida   timestamp NOT NULL,
    servico             text,
    tipopacote          text,
    descricaovolumes    text,
    ncaixas             smallint NOT NULL,
    comprimento         numeric(12,2) NOT NULL,
    largura             numeric(12,2) NOT NULL,
    altura              numeric(12,2) NOT NULL,
    peso                numeric(12,3) NOT NULL,
    observacoes         text,
    moradarecolha       jsonb,
    moradaentrega       jsonb,
    tipo                integer NOT NULL,
    estafeta            text,
    estafetaleitura     boolean NOT NULL DEFAULT false,
    dataultimaalteracao timestamp NOT NULL DEFAULT now()
);

CREATE TABLE recolhas_volumes (
    recolha     text NOT NULL REFERENCES recolhas,
    tipo        integer NOT NULL,
    tipo_pacote text,
    volumes     smallint NOT NULL,
    comprimento numeric(12,2) NOT NULL,
    largura     numeric(12,2) NOT NULL,
    altura      numeric(12,2) NOT NULL,
    peso        numeric(12,3) NOT NULL
);

CREATE TABLE recolhas_registos (
    recolha     text NOT NULL REFERENCES recolhas,
    estado      text,
    data        timestamp NOT NULL,
    observacoes text
);
