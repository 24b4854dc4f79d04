/*
 * Builds a dose table for the electric fertilizer. For seven speeds around a theoretical speed it
 * shows the dose reached at minimum and maximum motor rpm, and whether the minimum already meets
 * the selected target dose. GetParameters loads the inputs from the calibration test's collected
 * weight, the spreader device record and the controller's parameters, substituting defaults for
 * missing or zero values, then rebuilds the table. Changing the selected dose, the theoretical
 * speed or the minimum rpm also rebuilds it.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.DispositivoAplicativos;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloEletricoAplicativo;

public class ModeloApresentacaoTabelaDeDosesEletrico : PresentationModelBase<Void, Void>
{
    /// <summary>
    /// The position of each label decides which parameter AtualizarDose reads: first Dose1, second
    /// Dose2, third Dose3.
    /// </summary>
    public ObservableCollection<string> ListaDose { get; } = ["Dose 01", "Dose 02", "Dose 03"];

    private readonly Bus bus;

    private readonly ModeloApresentacaoTesteCalibracaoEletrico modeloApresentacaoConfiguracaoTesteCalibracaoEletrico;

    /// <summary>
    /// Seven rows of four values, replaced as a whole by UpdateTabela.
    /// </summary>
    private ObservableCollection<ObservableCollection<float>> dadosTabela = [];

    public ModeloApresentacaoTabelaDeDosesEletrico(Bus bus, ModeloAplicacaoControladorFertilMotorEletrico modeloAplicacaoControladorFertilMotorEletrico
        , ModeloApresentacaoTesteCalibracaoEletrico modeloApresentacaoConfiguracaoTesteCalibracaoEletrico)
    {
        this.bus = bus;

        this.modeloApresentacaoConfiguracaoTesteCalibracaoEletrico = modeloApresentacaoConfiguracaoTesteCalibracaoEletrico;

        ModeloAplicacaoControladorFertilMotorEletrico = modeloAplicacaoControladorFertilMotorEletrico;
    }

    public ModeloAplicacaoControladorFertilMotorEletrico ModeloAplicacaoControladorFertilMotorEletrico { get; }

    public ObservableCollection<ObservableCollection<float>> DadosTabela
    {
        get => dadosTabela;
        set
        {
            // ObservableCollection does not override Equals, so this is a reference test; each
            // UpdateTabela call assigns a new collection and therefore always notifies.
            if (Equals(dadosTabela, value)) return;
            dadosTabela = value;
            OnPropertyChanged();
        }
    }

    private string doseSelecionada;

    public string DoseSelecionada
    {
        get => doseSelecionada;
        set
        {
            if (string.Equals(doseSelecionada, value, System.StringComparison.Ordinal)) return;
            doseSelecionada = value;
            OnPropertyChanged();
            // Selecting a label loads its target dose, and AtualizarDose then rebuilds the table.
            AtualizarDose();
        }
    }

    private float dose;

    public float Dose
    {
        get => dose;
        set
        {
            if (dose == value) return;
            dose = value;
            OnPropertyChanged();
        }
    }

    private float velocidadeTeorica;

    public float VelocidadeTeorica
    {
        get => velocidadeTeorica;
        set
        {
            if (velocidadeTeorica == value) return;
            velocidadeTeorica = value;
            OnPropertyChanged();

            // Speed is the centre of the table rows, so a change rebuilds it.
            UpdateTabela();
        }
    }

    private float pesoDaCalibracao;

    public float PesoDaCalibracao
    {
        get => pesoDaCalibracao;
        set
        {
            if (pesoDaCalibracao == value) return;
            pesoDaCalibracao = value;
            OnPropertyChanged();
        }
    }

    private float rpmMaxima;

    public float RpmMaxima
    {
        get => rpmMaxima;
        set
        {
            if (rpmMaxima == value) return;
            rpmMaxima = value;
            OnPropertyChanged();
        }
    }

    private float calibracao;

    public float Calibracao
    {
        get => calibracao;
        set
        {
            if (calibracao == value) return;
            calibracao = value;
            OnPropertyChanged();
        }
    }

    private float rpmMinima;

    public float RpmMinima
    {
        get => rpmMinima;
        set
        {
            if (rpmMinima == value) return;
            rpmMinima = value;
            OnPropertyChanged();

            // RpmMaxima, Calibracao and LarguraDeAplicacao do not rebuild on their own, so the
            // table keeps old values until the next rebuild, such as the one at the end of
            // GetParameters.
            UpdateTabela();
        }
    }

    private float larguraDeAplicacao;

    public float LarguraDeAplicacao
    {
        get => larguraDeAplicacao;
        set
        {
            if (larguraDeAplicacao == value) return;
            larguraDeAplicacao = value;
            OnPropertyChanged();
        }
    }

    public async void GetParameters()
    {
        // If another label was selected, this already triggers AtualizarDose and a rebuild with
        // whatever parameters are still in place; if it was already the first label, nothing
        // happens here.
        DoseSelecionada = ListaDose[0];

        // A weight text that fails to parse leaves the previous calibration weight untouched.
        if (float.TryParse(modeloApresentacaoConfiguracaoTesteCalibracaoEletrico.PesoTotalColetado, out var value))
        {
            PesoDaCalibracao = value;
        }

        var consultaDispAplicativo = await RepositorioDispositivoAplicativoSpreader.ObterOuInicializar(bus,
            ModeloAplicacaoControladorFertilMotorEletrico.SessaoDoDispositivo.Identidade.IdentidadeDispositivo,
            ModeloAplicacaoControladorFertilMotorEletrico.SessaoDoDispositivo.Identidade.IdentidadeDispositivo).NoSync();

        // If the device record cannot be obtained, VelocidadeTeorica keeps its previous value,
        // which is 0 on first use.
        if (consultaDispAplicativo.TryGetValue(out var dispositivoAplicativo, out var _))
        {
            // A null speed falls back to 10, and the setter rebuilds the table.
            VelocidadeTeorica = dispositivoAplicativo.Parametros.VelocidadeTeorica ?? 10;
        }

        // Null or zero limits fall back to defaults: 200 for maximum rpm, 1 for minimum rpm and 1
        // for calibration, so GetDose never gets a zero rpm or calibration from these.
        RpmMaxima = ModeloAplicacaoControladorFertilMotorEletrico.Parametros.RpmLimiteMaximoP1 == null
            || ModeloAplicacaoControladorFertilMotorEletrico.Parametros.RpmLimiteMaximoP1 == 0
                ? 200 : ModeloAplicacaoControladorFertilMotorEletrico.Parametros.RpmLimiteMaximoP1.Value;
        RpmMinima = ModeloAplicacaoControladorFertilMotorEletrico.Parametros.RpmLimiteMinimoP1 == null
            || ModeloAplicacaoControladorFertilMotorEletrico.Parametros.RpmLimiteMinimoP1 == 0
                ? 1 : ModeloAplicacaoControladorFertilMotorEletrico.Parametros.RpmLimiteMinimoP1.Value;
        Calibracao = ModeloAplicacaoControladorFertilMotorEletrico.Parametros.CalibracaoProdutoUm == null
            || ModeloAplicacaoControladorFertilMotorEletrico.Parametros.CalibracaoProdutoUm == 0
            ? 1 : ModeloAplicacaoControladorFertilMotorEletrico.Parametros.CalibracaoProdutoUm.Value;

        // Width is the sum of all section widths; without a controller it keeps its previous
        // value, which starts at 0.
        if (ModeloAplicacaoControladorFertilMotorEletrico.Controlador is not null)
        {
            LarguraDeAplicacao = (float)ModeloAplicacaoControladorFertilMotorEletrico.Controlador.ConfiguracaoControlador.SessaoDeTrabalho.Secoes.Sum(x => x.Largura.Value);
        }

        // Final rebuild so the table uses every value set above, including those whose setters do
        // not rebuild.
        UpdateTabela();
    }

    protected override Task OnRunFinishing()
    {
        return Task.CompletedTask;
    }

    protected override Task OnRunStarting(Void input)
    {
        return Task.CompletedTask;
    }

    private void AtualizarDose()
    {
        // Each label reads its own parameter, defaulting to 10, 15 and 20 when that parameter is
        // null or zero; an unknown label leaves Dose as it was but still rebuilds.
        if (doseSelecionada == ListaDose[0])
            Dose = ModeloAplicacaoControladorFertilMotorEletrico.Parametros.Dose1 == null || ModeloAplicacaoControladorFertilMotorEletrico.Parametros.Dose1 == 0
                ? 10 : ModeloAplicacaoControladorFertilMotorEletrico.Parametros.Dose1.Value;
        if (doseSelecionada == ListaDose[1])
            Dose = ModeloAplicacaoControladorFertilMotorEletrico.Parametros.Dose2 == null || ModeloAplicacaoControladorFertilMotorEletrico.Parametros.Dose2 == 0
                ? 15 : ModeloAplicacaoControladorFertilMotorEletrico.Parametros.Dose2.Value;
        if (doseSelecionada == ListaDose[2])
            Dose = ModeloAplicacaoControladorFertilMotorEletrico.Parametros.Dose3 == null || ModeloAplicacaoControladorFertilMotorEletrico.Parametros.Dose3 == 0
                ? 20 : ModeloAplicacaoControladorFertilMotorEletrico.Parametros.Dose3.Value;

        UpdateTabela();
    }

    private void UpdateTabela()
    {
        // Rows cover VelocidadeTeorica − 3 to + 3 in steps of 1. Columns are speed, dose at
        // RpmMinima, dose at RpmMaxima, and 1 when the minimum-rpm dose is at least Dose, else 0.
        // Example with speed 10, rpm 1 to 200, calibration 1, width 20 and Dose 10: the centre row
        // is [10, 3, 600, 0].
        DadosTabela =
        [
            [VelocidadeTeorica - 3f, GetDose(VelocidadeTeorica - 3f, RpmMinima), GetDose(VelocidadeTeorica - 3f, RpmMaxima), GetDose(VelocidadeTeorica - 3f, RpmMinima) >= Dose ? 1 : 0],
            [VelocidadeTeorica - 2f, GetDose(VelocidadeTeorica - 2f, RpmMinima), GetDose(VelocidadeTeorica - 2f, RpmMaxima), GetDose(VelocidadeTeorica - 2f, RpmMinima) >= Dose ? 1 : 0],
            [VelocidadeTeorica - 1f, GetDose(VelocidadeTeorica - 1f, RpmMinima), GetDose(VelocidadeTeorica - 1f, RpmMaxima), GetDose(VelocidadeTeorica - 1f, RpmMinima) >= Dose ? 1 : 0],
            [VelocidadeTeorica + 0f, GetDose(VelocidadeTeorica + 0f, RpmMinima), GetDose(VelocidadeTeorica + 0f, RpmMaxima), GetDose(VelocidadeTeorica + 0f, RpmMinima) >= Dose ? 1 : 0],
            [VelocidadeTeorica + 1f, GetDose(VelocidadeTeorica + 1f, RpmMinima), GetDose(VelocidadeTeorica + 1f, RpmMaxima), GetDose(VelocidadeTeorica + 1f, RpmMinima) >= Dose ? 1 : 0],
            [VelocidadeTeorica + 2f, GetDose(VelocidadeTeorica + 2f, RpmMinima), GetDose(VelocidadeTeorica + 2f, RpmMaxima), GetDose(VelocidadeTeorica + 2f, RpmMinima) >= Dose ? 1 : 0],
            [VelocidadeTeorica + 3f, GetDose(VelocidadeTeorica + 3f, RpmMinima), GetDose(VelocidadeTeorica + 3f, RpmMaxima), GetDose(VelocidadeTeorica + 3f, RpmMinima) >= Dose ? 1 : 0]
        ];
    }

    private float GetDose(float velocidade, float rpm)
    {
        // Divides rpm × Calibracao by (velocidade × 1000 / 60 × LarguraDeAplicacao) and multiplies
        // by 10,000. Example: rpm 100, calibration 1, speed 10 and width 20 give 100 / (166.67 ×
        // 20) × 10,000 = 300. A zero width or speed divides by zero in float and yields infinity,
        // or NaN if the numerator is also zero, rather than an exception.
        return (rpm * Calibracao) / ((velocidade * 1000 / 60) * LarguraDeAplicacao) * 10_000;
    }
}
