// Stand-in for namespaces of the maker's libraries that the app imports without taking anything from them.
namespace Solribex.Dominio.Mensagens.ModuloComum.EquipamentosRemoto.Dados
{
    internal static class Marcador;
}

namespace Solribex.Dominio.Mensagens.ModuloOperacao
{
    internal static class Marcador;
}

namespace Solribex.Framework.Aplicacao.ServiceLocators
{
    internal static class Marcador;
}

namespace Solribex.Framework.Infraestrutura.Ddd
{
    internal static class Marcador;
}

namespace Solribex.Maquina.Apresentacao.ModeloApresentacao.ObtenhaSessaoDoDispositivoDialog
{
    internal static class Marcador;
}

namespace Solribex.Maquina.Apresentacao.ModeloApresentacaoAplicativos.InicializacaoDados
{
    internal static class Marcador;
}

namespace Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.AplicativosCapacidade.Dados
{
    internal static class Marcador;
}

namespace Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DadosCapacidade
{
    internal static class Marcador;
}

namespace Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Dispositivos
{
    internal static class Marcador;
}

namespace Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.OperacaoTaxa
{
    internal static class Marcador;
}

namespace Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Vazoes
{
    internal static class Marcador;
}

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.DispositivosAplicando
{
    internal static class Marcador;
}

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.OperacaoMecanica
{
    internal static class Marcador;
}

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.TrabalhosPorAplicacao.Sensores
{
    internal static class Marcador;
}

namespace Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ModuloOperacao.Operacoes.Eventos
{
    internal static class Marcador;
}

namespace Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ModuloSessoesDoDispositivo.Dados
{
    internal static class Marcador;
}

namespace Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ModuloSpreader.Areas
{
    internal static class Marcador;
}

namespace Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ModuloSpreader.Cobertura
{
    internal static class Marcador;
}

namespace Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ModuloSpreader.Geometria
{
    internal static class Marcador;
}

namespace Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ModuloSpreader.OperacaoSetPoint
{
    internal static class Marcador;
}

namespace Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ModuloSpreader.Polyline
{
    internal static class Marcador;
}

namespace Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ModuloSpreader.Produto
{
    internal static class Marcador;
}

namespace Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ModuloSpreader.SetStation
{
    internal static class Marcador;
}

namespace Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.SessoesDeOperacao.Dados
{
    internal static class Marcador;
}

namespace Solribex.Maquina.Controladores.Mensagens.Configuracoes.Microcontroladores.M2.Telemetrias.RetificadoReal.ResultadoOperacao.Operacao.Lavoura.CalculosDeMapa
{
    internal static class Marcador;
}

namespace Solribex.Maquina.Controladores.Mensagens.DispositivosTrabalhandoPorAplicacao.Legendas
{
    internal static class Marcador;
}

namespace Solribex.Maquina.Controladores.Mensagens.ModuloBase.OperacaoMecanica.OperacoesTratorizada
{
    internal static class Marcador;
}

namespace Solribex.Maquina.Controladores.Mensagens.ModuloControladorFertil.Comandos.Teste
{
    internal static class Marcador;
}

namespace Solribex.Maquina.Controladores.Mensagens.ModuloGrade.Grade
{
    internal static class Marcador;
}

namespace Solribex.Maquina.Controladores.Mensagens.ModuloSpreader.Mapas
{
    internal static class Marcador;
}

namespace Solribex.Maquina.Controladores.Mensagens.ModuloSpreader.Operacao
{
    internal static class Marcador;
}

namespace Solribex.Maquina.Controladores.ModeloAplicacao.Controlador
{
    internal static class Marcador;
}

namespace Solribex.Maquina.Controladores.ModeloAplicacao.Plantador
{
    internal static class Marcador;
}

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Comandos
{
    internal static class Marcador;
}

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Navegacao
{
    internal static class Marcador;
}

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Telas
{
    internal static class Marcador;
}

namespace Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloSensoresPosicao.SensoresPosicao
{
    internal static class Marcador;
}

namespace Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloSpreader.Hidraulica
{
    internal static class Marcador;
}

namespace Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloTaxa.Producoes.SensoresProducao
{
    internal static class Marcador;
}

namespace Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloTaxa.TaxaControle
{
    internal static class Marcador;
}

namespace Solribex.Maquina.Embarcado.Microcontroladores.Mensagens.ModuloDispositivos.Canais.Aplicacao.Hidraulica
{
    internal static class Marcador;
}

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.AplicativosSnapShot
{
    internal static class Marcador;
}

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.AlterarTrabalhoPorAplicacaoAgregados
{
    internal static class Marcador;
}

namespace Solribex.Maquina.Mensagens.ModuloControlador.DispositivosAplicativo
{
    internal static class Marcador;
}

namespace Solribex.Maquina.Mensagens.ModuloEmbarcado.Componentes
{
    internal static class Marcador;
}

namespace Solribex.Maquina.Mensagens.ModuloOperacao.Operacoes.Eventos
{
    internal static class Marcador;
}

namespace Solribex.Mathematics.Helpers
{
    internal static class Marcador;
}

namespace Solribex.Mathematics.Model.Drawing.Paints
{
    internal static class Marcador;
}

namespace Solribex.Presentation.View.UseCase.PresentationModels
{
    internal static class Marcador;
}

namespace Solribex.Validate
{
    internal static class Marcador;
}

namespace Solribex.Maquina.Mensagens.MaestroControlador
{
    internal static class Marcador;
}

namespace Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloCapacidade.Dispositivos
{
    internal static class Marcador;
}

namespace Solribex.Mathematics.Infraestrutura.Extensions
{
    internal static class Marcador;
}

namespace Solribex.Maquina.Apresentacao.ModeloApresentacao.TelasGeraisParaComponentes
{
    internal static class Marcador;
}
