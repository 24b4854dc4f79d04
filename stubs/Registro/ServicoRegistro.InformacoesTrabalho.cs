// Stand-in for the terminal registry server: serializes job information and reads it back as the type asked for.
using System.Text.Json;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Trabalhos;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados;

namespace Solribex.Maquina.Cadastro;

public sealed partial class ServicoRegistro
{
    private static void RegistrarInformacoesTrabalho(Bus bus)
    {
        bus.RegisterGenericHandler(typeof(ObterInformacaoSerializada<>), (mensagem, _) =>
        {
            var tipo = mensagem.GetType().GetGenericArguments()[0];
            var informacao = mensagem.GetType().GetProperty(nameof(ObterInformacaoSerializada<object>.Informacao))!.GetValue(mensagem);
            var serializada = new InformacaoSerializada(CodigosInformacaoTrabalho.Codigo(tipo), JsonSerializer.Serialize(informacao, tipo));
            return Task.FromResult<object?>(new Result<InformacaoSerializada, AvisosTrabalho>(serializada, AvisosTrabalho.Nenhum));
        });
        bus.RegisterGenericHandler(typeof(ObterInformacaoTrabalho<>), (mensagem, _) =>
        {
            var tipo = mensagem.GetType().GetGenericArguments()[0];
            var serializada = (InformacaoSerializada)mensagem.GetType().GetProperty(nameof(ObterInformacaoTrabalho<object>.InformacaoSerializada))!.GetValue(mensagem)!;
            var tipoResultado = typeof(Result<,>).MakeGenericType(tipo, typeof(AvisosTrabalho));
            return Task.FromResult(serializada.Code == CodigosInformacaoTrabalho.Codigo(tipo)
                ? Activator.CreateInstance(tipoResultado, JsonSerializer.Deserialize(serializada.Data, tipo), AvisosTrabalho.Nenhum)
                : Activator.CreateInstance(tipoResultado, AvisosTrabalho.TipoDeInformacaoDiferente));
        });
    }
}
