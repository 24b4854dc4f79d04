/*
 * Builds the figures for a report screen covering one work job under the Fertil application type.
 * When the screen starts with a job identity, it asks the bus for the current device session, then
 * for that device's work sessions for the job, and folds each session's indicators into the single
 * Indicadores object. If either query fails, a dialog shows the returned message and the method
 * stops before aggregating anything. Totals are summed, speed bounds take min and max, and yield
 * and mean speed are divided by the session count before GerarPorcentagem runs.
 */
using System.Collections.Immutable;
using System.Windows.Input;
using Solribex.Dominio.Mensagens.ModuloOperacao;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.TiposAplicacao;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.Indicadores;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.TelasGeraisDeConfiguracao;

public partial class ModeloApresentacaoRelatorio : PresentationModelBase<IdentidadeTrabalho, Void>
{
    /// <summary>
    /// Indicadores starts as a fresh IndicadoresFertil, and OnRunStarting adds into this same
    /// instance instead of replacing it.
    /// </summary>
    public ModeloApresentacaoRelatorio(Bus bus, MessageDialog messageDialog, NavigationController navigationController, SynchronizationContext synchronizationContext)
    {
        this.bus = bus;
        this.messageDialog = messageDialog;
        NavigationController = navigationController;
        identidadeSessaoDoDispositivo = new IdentidadeSessaoDoDispositivo();
        SynchronizationContext = synchronizationContext;
        Indicadores = new IndicadoresFertil();
        // The back command pops this model from the navigation controller, typed with
        // IdentidadeTrabalho like the model's input.
        ComandoVoltar = new SynchronizedCommand(() => navigationController.PopAsync<IdentidadeTrabalho>(this),
            SynchronizationBehavior.Asynchronous, true);
    }

    private readonly Bus bus;

    private readonly MessageDialog messageDialog;
    /// <summary>
    /// Holds a default identity until OnRunStarting replaces it with the one from the device
    /// session query; its device identity then scopes the work session query.
    /// </summary>
    private IdentidadeSessaoDoDispositivo identidadeSessaoDoDispositivo;

    public ICommand ComandoVoltar
    {
        get => comandoVoltar;
        set
        {
            if (Equals(comandoVoltar, value)) return;
            comandoVoltar = value;
            OnPropertyChanged(nameof(ComandoVoltar));
        }
    }
    public NavigationController NavigationController { get; }
    public SynchronizationContext SynchronizationContext { get; }

    /// <summary>
    /// The three percentage strings are set only inside this class; an ordinal comparison skips the
    /// change notification when the text is unchanged.
    /// </summary>
    public string TrabalhadoPorcentagem
    {
        get => trabalhadoPorcentagem;
        private set
        {
            if (string.Equals(trabalhadoPorcentagem, value, StringComparison.Ordinal))
            {
                return;
            }

            trabalhadoPorcentagem = value;
            OnPropertyChanged(nameof(TrabalhadoPorcentagem));
        }
    }

    public string EmTransladoPorcentagem
    {
        get => emTransladoPorcentagem;
        private set
        {
            if (string.Equals(emTransladoPorcentagem, value, StringComparison.Ordinal))
            {
                return;
            }

            emTransladoPorcentagem = value;
            OnPropertyChanged(nameof(EmTransladoPorcentagem));
        }
    }

    public string ParadoPorcentagem
    {
        get => paradoPorcentagem;
        private set
        {
            if (string.Equals(paradoPorcentagem, value, StringComparison.Ordinal))
            {
                return;
            }

            paradoPorcentagem = value;
            OnPropertyChanged(nameof(ParadoPorcentagem));
        }
    }

    public IndicadoresFertil Indicadores
    {
        get => indicadores;
        set
        {
            if (Equals(indicadores, value)) return;
            indicadores = value;
            OnPropertyChanged(nameof(Indicadores));
        }
    }

    /// <summary>
    /// Runs with the job identity the screen was opened with, doing two bus queries in order
    /// because the second needs the device identity returned by the first.
    /// </summary>
    protected override async Task OnRunStarting(IdentidadeTrabalho e)
    {
        var consulta =
            await bus.Send(new ObterSessaoDoDispositivo())
                .WithSync();
        // TryGetValue yields either the session or a message; on failure the message is appended
        // to the dialog text and the method returns, leaving Indicadores untouched.
        if (!consulta.TryGetValue(out var sessaoDoDispositivo, out var aviso1))
        {
            await messageDialog.ShowAsync("Sessão do dispositivo não encontrada " + aviso1)
                .WithSync();
            return;
        }
        identidadeSessaoDoDispositivo = sessaoDoDispositivo.Identidade;
        // The query is scoped to the session's device and to the job paired with the Fertil
        // application type; the trailing 0, 100 and false are passed as given.
        var obterTodasSessoesDeTrabalhoPorTrabalhoPorAplicacao = new ObterTodasSessoesDeTrabalhoPorTrabalhoPorAplicacao(
            identidadeSessaoDoDispositivo.IdentidadeDispositivo,
            new IdentidadeTrabalhoPorAplicacao(e,FabricaIdentidadeTipoAplicacao.Fertil),
            0,
            100,
            false);
        var consulta2 = await bus.Send(obterTodasSessoesDeTrabalhoPorTrabalhoPorAplicacao)
            .WithSync();
        if (!consulta2.TryGetValue(out var sessaoTrabalho, out var aviso2))
        {
            await messageDialog.ShowAsync("Sessões de trabalho não encontradas " + aviso2)
                .WithSync();
            return;
        }

        // count is taken from every returned session, including ones whose values were null or
        // skipped during summing, and divides the accumulated yield and mean speed below.
        var count = sessaoTrabalho.Itens.Length;
        var sessaoesDeTrabalho = sessaoTrabalho.Itens.ToArray();
        foreach (var sessaoDeTrabalho in sessaoesDeTrabalho)
        {
            SomaIndicadores(new IndicadoresFertil(sessaoDeTrabalho.ColecaoValorIndicador.ListaIndicadores));

        }

        // Example: yields 2, 4 and 6 sum to 12 and become 4 after dividing by 3; a null field
        // stays null, since lifted division on a null float? gives null.
        Indicadores.Rendimento /= count;
        Indicadores.VelocidadeMedia /= count;

        GerarPorcentagem();
    }

    /// <summary>
    /// Merges one session's indicators into Indicadores field by field. While an accumulator field
    /// is null it takes the incoming value as is, which may itself be null; once the field is set,
    /// a null incoming value is treated as neutral.
    /// </summary>
    private void SomaIndicadores(IndicadoresFertil indicadoresFertil)
    {
        if (Indicadores.VelocidadeMinima == null)
        {
            Indicadores.VelocidadeMinima = indicadoresFertil.VelocidadeMinima;
        }
        else
        {
            // A missing minimum becomes float.MaxValue so Math.Min keeps the current value.
            Indicadores.VelocidadeMinima = Math.Min(Indicadores.VelocidadeMinima.Value, indicadoresFertil.VelocidadeMinima ?? float.MaxValue);
        }

        if(Indicadores.VelocidadeMaxima == null)
        {
            Indicadores.VelocidadeMaxima = indicadoresFertil.VelocidadeMaxima;
        }
        else
        {
            // A missing maximum becomes 0f, which keeps the current value unless that value is
            // negative.
            Indicadores.VelocidadeMaxima = Math.Max(Indicadores.VelocidadeMaxima.Value, indicadoresFertil.VelocidadeMaxima ?? 0f);
        }

        if (Indicadores.VelocidadeMedia == null)
        {
            Indicadores.VelocidadeMedia = indicadoresFertil.VelocidadeMedia;
        }
        else
        {
            // Only values below 500f are added, and a null compares false and adds 0f; the first
            // session's value is taken without this check. Example: 10, then 12, then 600 leaves
            // 22, which OnRunStarting divides by 3 to about 7.33.
            Indicadores.VelocidadeMedia += indicadoresFertil.VelocidadeMedia < 500f ? indicadoresFertil.VelocidadeMedia: 0f;
        }

        if (Indicadores.QuantidadeProduto1Total == null)
        {
            Indicadores.QuantidadeProduto1Total = indicadoresFertil.QuantidadeProduto1Total;
        }
        else
        {
            // From here the totals are plain sums, with each null incoming value counting as zero.
            Indicadores.QuantidadeProduto1Total += indicadoresFertil.QuantidadeProduto1Total ?? 0f;
        }

        if (Indicadores.QuantidadeProduto2Total == null)
        {
            Indicadores.QuantidadeProduto2Total = indicadoresFertil.QuantidadeProduto2Total;
        }
        else
        {
            Indicadores.QuantidadeProduto2Total += indicadoresFertil.QuantidadeProduto2Total ?? 0f;
        }

        if (Indicadores.QuantidadeProduto3Total == null)
        {
            Indicadores.QuantidadeProduto3Total = indicadoresFertil.QuantidadeProduto3Total;
        }
        else
        {
            Indicadores.QuantidadeProduto3Total += indicadoresFertil.QuantidadeProduto3Total ?? 0f;
        }

        if (Indicadores.MotorOcioso == null)
        {
            Indicadores.MotorOcioso = indicadoresFertil.MotorOcioso;
        }
        else
        {
            Indicadores.MotorOcioso += indicadoresFertil.MotorOcioso ?? 0f;
        }

        if (Indicadores.AreaTrabalhada == null)
        {
            Indicadores.AreaTrabalhada = indicadoresFertil.AreaTrabalhada;
        }
        else
        {
            Indicadores.AreaTrabalhada += indicadoresFertil.AreaTrabalhada ?? 0f;
        }

        if (Indicadores.AreaPecorrida == null)
        {
            Indicadores.AreaPecorrida = indicadoresFertil.AreaPecorrida;
        }
        else
        {
            Indicadores.AreaPecorrida += indicadoresFertil.AreaPecorrida ?? 0f;
        }

        if (Indicadores.Rendimento == null)
        {
            Indicadores.Rendimento = indicadoresFertil.Rendimento;
        }
        else
        {
            Indicadores.Rendimento += indicadoresFertil.Rendimento ?? 0f;
        }

        if (Indicadores.DistanciaTrabalhada == null)
        {
            Indicadores.DistanciaTrabalhada = indicadoresFertil.DistanciaTrabalhada;
        }
        else
        {
            Indicadores.DistanciaTrabalhada += indicadoresFertil.DistanciaTrabalhada ?? 0f;
        }

        if (Indicadores.TempoProdutivo == null)
        {
            Indicadores.TempoProdutivo = indicadoresFertil.TempoProdutivo;
        }
        else
        {
            Indicadores.TempoProdutivo += indicadoresFertil.TempoProdutivo ?? 0f;
        }

        if (Indicadores.TempoEmTranslado == null)
        {
            Indicadores.TempoEmTranslado = indicadoresFertil.TempoEmTranslado;
        }
        else
        {
            Indicadores.TempoEmTranslado += indicadoresFertil.TempoEmTranslado ?? 0f;
        }

        if (Indicadores.TempoImprodutivo == null)
        {
            Indicadores.TempoImprodutivo = indicadoresFertil.TempoImprodutivo;
        }
        else
        {
            Indicadores.TempoImprodutivo += indicadoresFertil.TempoImprodutivo ?? 0f;
        }

        // This field is not summed: each call overwrites it, so after the loop it holds the last
        // session's value, or 0 when that value is null.
        Indicadores.QuantidadeProduto1 = indicadoresFertil.QuantidadeProduto1 ?? 0;
        
    }

    private string trabalhadoPorcentagem = string.Empty;
    private string emTransladoPorcentagem = string.Empty;
    private string paradoPorcentagem = string.Empty;
    private ICommand comandoVoltar;
    /// <summary>
    /// Set in the constructor and changed in place by SomaIndicadores; the setter raises change
    /// notification only when Equals reports a different instance.
    /// </summary>
    private IndicadoresFertil indicadores;
}
