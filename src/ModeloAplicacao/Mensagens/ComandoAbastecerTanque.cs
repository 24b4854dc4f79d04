/*
 * Message asking for a tank to be refilled with a product and quantity. `ServicoComandoFertil`
 * answers it by raising `TanqueAbastecido` and returning `Sucesso`.
 */
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Controladores.Mensagens.Controladores;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando.Dados;

namespace Solribex.Maquina.Controladores.Mensagens.Fertil.ComandoFertilEspecifico;

public sealed record ComandoAbastecerTanque(IdentidadeDispositivo Solicitante, IdentidadeDispositivoControlando Identidade, EnumProduto Produto,
    float Quantidade, bool Completar) : Message<AvisosControlador>;
