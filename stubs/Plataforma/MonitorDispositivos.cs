// Stand-in for the terminal's monitor of the devices working per application, with their telemetry layers (host program: plain stand-in).
namespace Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasContinua
{
    using Solribex.Mathematics.Model.Drawing;
    using Solribex.Maquina.Mensagens.ModuloControlador.Sensores.Dados;

    public class ColecaoTelemetria
    {
        public LegendWithPaint? Legenda { get; set; }

        public bool LegendaSecao { get; set; }

        public bool Visivel { get; set; } = true;

        public IdentidadeSensor? IdentidadeSensor { get; set; }
    }

    public sealed class ColecaoTelemetriaContinua : ColecaoTelemetria;
}

namespace Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasContinuaResumida
{
    using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasContinua;

    public sealed class ColecaoTelemetriaContinuaResumida : ColecaoTelemetria;
}

namespace Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosTrabalhandoPorAplicacao
{
    using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasContinua;
    using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasContinuaResumida;

    public sealed class DispositivoTrabalhandoPorAplicacao
    {
        public Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados.IdentidadeTrabalhoPorAplicacao? Trabalho { get; init; }

        public ColecaoTelemetriaContinua ColecaoTelemetriaContinua { get; } = new();
        public ColecaoTelemetriaContinuaResumida ColecaoTelemetriaContinuaResumida { get; } = new();
        public ColecaoTelemetria ColecaoTelemetriaIntermitente { get; } = new();
        public ColecaoTelemetria ColecaoTelemetriaIntermitenteResumida { get; } = new();
        public ColecaoTelemetria ColecaoTelemetriaPontual { get; } = new();
        public ColecaoTelemetria ColecaoTelemetriaPontualResumida { get; } = new();
        public ColecaoTelemetria ColecaoApontamentoAlarme { get; } = new();
        public ColecaoTelemetria ColecaoApontamentoAlarmeResumido { get; } = new();
    }
}


namespace Solribex.Maquina.Controladores.Mensagens.DispositivosTrabalhandoPorAplicacao
{
    using Solribex.Framework.Aplicacao.Messaging;
    using Solribex.Maquina.Controladores.Mensagens.Controladores;
    using System.Collections.ObjectModel;
    using Solribex.Mathematics.Model.Drawing;
    using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosTrabalhandoPorAplicacao;
    using Solribex.Maquina.Mensagens.ModuloControlador.Sensores.Dados;

    public sealed class MonitorDispositivosTrabalhandoPorAplicacao
    {
        public ObservableCollection<DispositivoTrabalhandoPorAplicacao> DispositivosTrabalhandoPorAplicacao { get; } = [];
    }

    public sealed class MonitorDispositivosTrabalhando
    {
        public DispositivoTrabalhandoPorAplicacao? Selecionado { get; set; }
    }

    public sealed class MonitorDispositivos
    {
        public MonitorDispositivos(Bus bus, SynchronizationContext? synchronizationContext = null)
        {
            bus.RegisterEventHandler<ControladorTrabalhandoAlterado>((evento, _) =>
            {
                if (!evento.Trabalhando)
                {
                    Parar();
                    return Task.CompletedTask;
                }
                var dispositivo = new DispositivoTrabalhandoPorAplicacao { Trabalho = evento.Trabalho };
                MonitorDispositivosTrabalhandoPorAplicacao.DispositivosTrabalhandoPorAplicacao.Add(dispositivo);
                MonitorDispositivosTrabalhando.Selecionado = dispositivo;
                return Task.CompletedTask;
            });
        }

        public MonitorDispositivosTrabalhandoPorAplicacao MonitorDispositivosTrabalhandoPorAplicacao { get; } = new();

        public MonitorDispositivosTrabalhando MonitorDispositivosTrabalhando { get; } = new();

        public IdentidadeSensor? IdentidadeSensor { get; set; }

        public LegendWithPaint? Legenda { get; set; }

        public void Parar()
        {
            MonitorDispositivosTrabalhando.Selecionado = null;
            MonitorDispositivosTrabalhandoPorAplicacao.DispositivosTrabalhandoPorAplicacao.Clear();
        }
    }
}
