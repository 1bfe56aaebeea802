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
    datalogin     timestamp,
    entidade         uuid,
    converterinterno boolean NOT NULL DEFAULT false,   -- serviços convertidos no serviço interno em rotas internas
    recolhabrarotra  boolean NOT NULL DEFAULT false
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

CREATE TABLE posicoes_logisticas (
    posicao   text PRIMARY KEY,          -- A-1-4-C-1-2
    descricao text
);

CREATE TABLE packing_lists (
    packinglist text PRIMARY KEY,
    estado      text NOT NULL DEFAULT 'Aberta'   -- Aberta, Fechada
);

-- Caixas anunciadas numa packing list (estado Pendente) até à sua entrada no armazém (Disponivel); Picada depois de picada.
CREATE TABLE caixas (
    barcode     text PRIMARY KEY,
    cliente     text,
    localizador text,
    packinglist text REFERENCES packing_lists,
    estado      text NOT NULL DEFAULT 'Pendente',
    posicao     text REFERENCES posicoes_logisticas,
    carta_porte text
);

CREATE TABLE pedidos_expedicao (
    pedido       bigint PRIMARY KEY,
    id           uuid NOT NULL UNIQUE,
    cliente      text,
    carta_porte  integer,
    semexpedicao boolean NOT NULL DEFAULT false
);

-- Linhas de picagem: cada linha pede uma caixa de um localizador; barcode é a caixa que lhe fica associada.
CREATE TABLE pedidos_expedicao_linhas (
    linha       serial PRIMARY KEY,
    pedido      uuid NOT NULL REFERENCES pedidos_expedicao (id),
    localizador text,
    barcode     text REFERENCES caixas
);

CREATE TABLE empresas (
    empresa text PRIMARY KEY,
    nome    text,
    ativa   boolean NOT NULL DEFAULT true
);

CREATE TABLE sessoes_picagem (
    id       serial PRIMARY KEY,
    empresa  text NOT NULL,
    filial   text,
    operador text,
    data     timestamp NOT NULL DEFAULT now()
);

CREATE TABLE picagens (
    sessao  integer NOT NULL REFERENCES sessoes_picagem,
    barcode text NOT NULL,
    data    timestamp NOT NULL,
    PRIMARY KEY (sessao, barcode)
);

CREATE TABLE auditorias_volumes (
    barcode     text NOT NULL,
    peso        numeric(12,3) NOT NULL,
    comprimento numeric(12,2) NOT NULL,
    altura      numeric(12,2) NOT NULL,
    largura     numeric(12,2) NOT NULL,
    operador    text,
    data        timestamp NOT NULL DEFAULT now()
);

CREATE TABLE servicos (
    servico         text PRIMARY KEY,
    nome            text,
    empresa_servico text,                 -- empresa que faz o serviço (RED: sem conversão interna)
    conversao       numeric(12,4) NOT NULL DEFAULT 0,
    servicointerno  text,
    paisorigem      text,
    paisdestino     text
);

CREATE SEQUENCE cartas_porte_numero START 10000 MAXVALUE 99999;

-- Número de uma carta de porte: serie (3 caracteres) + carta_porte (5 dígitos).
CREATE TABLE cartas_porte (
    id                           uuid PRIMARY KEY DEFAULT gen_random_uuid(),
    serie                        text NOT NULL DEFAULT '001',
    carta_porte                  integer NOT NULL DEFAULT nextval('cartas_porte_numero'),
    data                         timestamp NOT NULL DEFAULT now(),
    cliente                      text,
    utilizador                   text,
    estado                       text NOT NULL DEFAULT 'Aberta',   -- Aberta, Fechada, Anulada
    verificada                   boolean NOT NULL DEFAULT false,
    servico                      text,
    servicofaturacao             text,
    filialdestino                text,
    tipo_pacote                  text,
    nomeremetente                text,
    de                           text,
    telefoneremetente            text,
    morada1remetente             text,
    morada2remetente             text,
    paisremetente                text,
    codigopostalremetente        text,
    cidaderemetente              text,
    usa_estadoremetente          text,
    emailremetente               text,
    nomedestinatario             text,
    para                         text,
    telefonedestinatario         text,
    morada1destinatario          text,
    morada2destinatario          text,
    paisdestinatario             text,
    codigopostaldestinatario     text,
    cidadedestinatario           text,
    usa_estadodestinatario       text,
    emaildestinatario            text,
    contra_reembolso             boolean NOT NULL DEFAULT false,
    valor                        numeric(12,2) NOT NULL DEFAULT 0,
    pedido_documento             boolean NOT NULL DEFAULT false,
    pedido_documento_observacoes text,
    referenciacliente            text,
    kgs                          numeric(12,3) NOT NULL DEFAULT 0,
    valorvolumetria              numeric(12,4),
    UNIQUE (serie, carta_porte)
);

CREATE TABLE cartas_porte_pacotes (
    carta_porte uuid NOT NULL REFERENCES cartas_porte,
    pacote      integer NOT NULL,            -- 1..N
    descricao   text,
    peso        numeric(12,3) NOT NULL,
    comprimento numeric(12,2) NOT NULL,
    largura     numeric(12,2) NOT NULL,
    altura      numeric(12,2) NOT NULL,
    PRIMARY KEY (carta_porte, pacote)
);

CREATE TABLE entidades (
    id     uuid PRIMARY KEY,
    codigo text NOT NULL
);

CREATE TABLE utilizadores_servicos (
    username text NOT NULL,
    servico  text NOT NULL,
    ativo    boolean NOT NULL DEFAULT true,
    PRIMARY KEY (username, servico)
);

CREATE TABLE servico_pacotes (
    servico text NOT NULL,
    pacotes text NOT NULL,                   -- tipo de pacote aceite pelo serviço
    PRIMARY KEY (servico, pacotes)
);

-- Fator volumétrico (kg por unidade de volume) de uma entidade num serviço.
CREATE TABLE volumetria_servicos (
    entidade text NOT NULL,                  -- entidades.codigo
    servico  text NOT NULL,
    valor    numeric(12,4) NOT NULL,
    PRIMARY KEY (entidade, servico)
);

-- Códigos postais (4 ou 8 caracteres) servidos internamente, por lista: SemRotaES, RotaES, GeralSede.
CREATE TABLE codigos_postais_internos (
    lista        text NOT NULL,
    codigopostal text NOT NULL,
    filial       text,
    exclusao     boolean NOT NULL DEFAULT false,
    PRIMARY KEY (lista, codigopostal)
);

CREATE TABLE alertas (
    id    serial PRIMARY KEY,
    texto text NOT NULL,
    ativo boolean NOT NULL DEFAULT true
);

CREATE TABLE alertas_aceites (
    alerta  integer NOT NULL REFERENCES alertas,
    cliente text NOT NULL,
    PRIMARY KEY (alerta, cliente)
);

CREATE TABLE cartas_porte_estados (
    carta_porte   uuid NOT NULL REFERENCES cartas_porte,
    estado        text NOT NULL,
    observacoes   text,
    data          timestamp NOT NULL,
    prova_entrega text                       -- URL da imagem da prova de entrega (POD)
);

-- Documentos devolvidos (DAC) das cartas de porte.
CREATE TABLE cartas_porte_dacs (
    carta_porte uuid NOT NULL REFERENCES cartas_porte,
    url         text NOT NULL,
    data        timestamp NOT NULL
);

-- Pedidos de expedição recebidos dos parceiros (SysaBex.Criar).
CREATE TABLE pedidos_carta_porte (
    id                 serial PRIMARY KEY,
    cliente            text,
    cartaporte         text,
    referencia         text,
    servico            text,
    moradaremetente    jsonb,
    moradadestinatario jsonb,
    cod                numeric(12,2) NOT NULL,
    dac                boolean NOT NULL,
    observacoes        text,
    tipopacote         text,
    descricaovolumes   text,
    ncaixas            smallint NOT NULL,
    pesototal          numeric(12,3) NOT NULL,
    comprimento        numeric(12,2) NOT NULL,
    largura            numeric(12,2) NOT NULL,
    altura             numeric(12,2) NOT NULL,
    data               timestamp NOT NULL DEFAULT now()
);

CREATE TABLE routing (
    pais         text,
    codigopostal text NOT NULL,
    routecode    text NOT NULL,
    data         timestamp NOT NULL DEFAULT now()
);

CREATE TABLE agencias (
    agencia text PRIMARY KEY,
    nome    text,
    rota    text,
    data    timestamp NOT NULL DEFAULT now()
);

CREATE TABLE codigos_postais_agencias (
    codigopostal text NOT NULL,
    agencia      text NOT NULL,
    data         timestamp NOT NULL DEFAULT now()
);
