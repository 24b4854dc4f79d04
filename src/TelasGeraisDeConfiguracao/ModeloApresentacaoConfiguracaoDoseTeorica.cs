/*
 * Presentation model for a configuration screen that edits the theoretical dose of three products
 * for one controller type and one job. Each product can also carry an optional polygon shapefile
 * map. OnRunStarting resolves the device session, the controlling device and the per-application
 * job, and fills the three product models. The commands then import or remove each product's map,
 * open a map screen with converted copies, or save. Saving writes the doses to the controlling
 * device and, when a job was loaded, serialises the three maps into that job. Saving depends on
 * the session and controlling device fields that OnRunStarting sets.
 */
using System.Windows.Input;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Trabalhos;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Trabalhos.Dados;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.DispositivosAplicando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.DispositivosControlando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.TrabalhosPorAplicacao;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.TrabalhosPorAplicacao.Sensores;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.Alarmes;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.DispositivosAplicando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.DispositivosControlando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.Indicadores;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.Sensores;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.TiposAplicacao;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.TiposControlador;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.TrabalhosPorAplicacao;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.Resources;
using Solribex.Maquina.Controladores.Mensagens.Fertil;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosAplicando;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
using Solribex.Mathematics.Infraestrutura.Shapefile;
using Solribex.Mathematics.Model.Dimensions.Length;
using Solribex.Mathematics.Model.Geographic;
using Solribex.Mathematics.Model.GeoMapping;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.TelasGeraisDeConfiguracao
{
    /// <summary>
    /// Takes a tuple of controller type and job identity as input and produces no output value;
    /// Produto1 to Produto3 are fixed for the model's lifetime, and only their contents change.
    /// </summary>
    public class ModeloApresentacaoConfiguracaoDoseTeorica : PresentationModelBase<Tuple<IdentidadeTipoControlador, IdentidadeTrabalho>, Void?>
    {
        private readonly Bus bus;
        private readonly NavigationController navigationController;
        private readonly Factory<PresenterBase<ModeloApresentacaoDoseTeoricaMapa, ModeloApresentacaoConfiguracaoProduto[], Void?>> fabricaApresentacaoDoseTeoricaMapa;
        private readonly MessageDialog messageDialog;
        /// <summary>
        /// Set by OnRunStarting; the null check there stops the load when the tuple's second item
        /// is null.
        /// </summary>
        private IdentidadeTrabalho? identidadeTrabalho;
        /// <summary>
        /// Null when the job could not be obtained; FuncaoSalvar then saves only the controlling
        /// device, and the success message says so.
        /// </summary>
        private TrabalhoPorAplicacao? trabalhoPorAplicacao;
        private SessaoDoDispositivo? sessaoDoDispositivo;
        private OpenShapeFileDialog openShapeFileDialog;
        private DispositivoControlando<ParametroTipoAplicacaoFertil>? dispositivoControlando;
        /// <summary>
        /// Shared UTM reference for all three products, taken from the first map point found; see
        /// CalcularZona.
        /// </summary>
        private UtmZoneRelative? zona;
    
        public ModeloApresentacaoConfiguracaoProduto Produto1 { get; }
        public ModeloApresentacaoConfiguracaoProduto Produto2 { get; }
        public ModeloApresentacaoConfiguracaoProduto Produto3 { get; }

        public SynchronizationContext SynchronizationContext { get; }

        private ICommand? comandoVoltar;
        /// <summary>
        /// Upper limit for the value ValidarDistanciaMetros returns when a new map is compared with
        /// another product's map; a larger value rejects the import.
        /// </summary>
        private int distanciaTest = 100000;

        public ICommand? ComandoVoltar
        {
            get { return this.comandoVoltar; }
            set
            {
                if (Equals(this.comandoVoltar, value)) return;
                this.comandoVoltar = value;
                this.OnPropertyChanged(nameof(this.ComandoVoltar));
            }
        }

        public ICommand ComandoSalvar { get; }

        private ICommand? showPopupSalvar;

        public ICommand? ShowPopupSalvar
        {
            get { return this.showPopupSalvar; }
            set
            {
                if (Equals(this.showPopupSalvar, value)) return;
                this.showPopupSalvar = value;
                this.OnPropertyChanged(nameof(this.ShowPopupSalvar));
            }
        }

        public ICommand ComandoImportarMapaProduto { get; }
        public ICommand ComandoRemoverMapaProduto { get; }

        public ICommand ComandoNavegarMapa { get; }

        /// <summary>
        /// Raised while FuncaoSalvar writes the job and lowered on every exit path of that branch,
        /// including the success callback.
        /// </summary>
        private bool bordeTravarShown;

        public bool BordeTravarShown
        {
            get { return this.bordeTravarShown; }
            set 
            {
                if (this.bordeTravarShown == value) return;
                this.bordeTravarShown = value;
                OnPropertyChanged(nameof(BordeTravarShown));
            }
        }

        /// <summary>
        /// Builds the three product models with their display names and creates every command with
        /// reentrance disallowed, so a command is not re-entered while its task is still running.
        /// </summary>
        public ModeloApresentacaoConfiguracaoDoseTeorica(Bus bus,
            MessageDialog messageDialog,
            NavigationController navigationController,
            SynchronizationContext synchronizationContext,
            OpenShapeFileDialog openShapeFileDialog,
            Factory<PresenterBase<ModeloApresentacaoDoseTeoricaMapa, ModeloApresentacaoConfiguracaoProduto[], Void?>> fabricaApresentacaoDoseTeoricaMapa)
        {
            this.bus = bus;
            this.navigationController = navigationController;
            this.fabricaApresentacaoDoseTeoricaMapa = fabricaApresentacaoDoseTeoricaMapa;
            this.messageDialog = messageDialog;
            this.openShapeFileDialog = openShapeFileDialog;
            this.Produto1 = new();
            this.Produto2 = new();
            this.Produto3 = new();

            this.Produto1.NomeDoProduto = StringsFertil.Produto1;
            this.Produto2.NomeDoProduto = StringsFertil.Produto2;
            this.Produto3.NomeDoProduto = StringsFertil.Produto3;

            this.ComandoImportarMapaProduto = new SynchronizedCommand(FuncaoComandoImportarMapaProduto, SynchronizationBehavior.Synchronously, allowReentrance: false);
            this.ComandoRemoverMapaProduto = new SynchronizedCommand(FuncaoComandoRemoverMapaProduto, SynchronizationBehavior.Synchronously, allowReentrance: false);
            this.ComandoSalvar = new SynchronizedCommand(FuncaoSalvar, SynchronizationBehavior.Synchronously, allowReentrance: false);
            this.ComandoVoltar = new SynchronizedCommand(Voltar, SynchronizationBehavior.Synchronously, allowReentrance: false);
            this.ComandoNavegarMapa = new SynchronizedCommand(FuncaoNavegarMapa, SynchronizationBehavior.Synchronously, allowReentrance: false);
            this.SynchronizationContext = synchronizationContext;
        }

        /// <summary>
        /// Stops at the first failure and shows a critical dialog. If the controlling device is
        /// missing, it first ensures the applying device exists and then creates the controlling
        /// device. Only after a controlling device is in hand are the job, doses and maps loaded.
        /// </summary>
        protected override async Task OnRunStarting(Tuple<IdentidadeTipoControlador, IdentidadeTrabalho> input)
        {
            var identidadeTipoControlador = input.Item1;
            this.identidadeTrabalho = input.Item2;

            if (this.identidadeTrabalho == null) 
            {
                await this.messageDialog.ShowAsync(StringsFertil.IdentidadeDoTrabalhoInvalida, StringsFertil.Erro, EventLevel.Critical).WithSync();
                return;
            }

            // A session is required because its device identity keys every later repository and
            // bus call.
            var resultadoSessao = await this.bus.Send(new ObterSessaoDoDispositivo()).WithSync();
            if (!resultadoSessao.TryGetValue(out var sessao, out var avisoSessao))
            {
                await this.messageDialog.ShowAsync(StringsFertil.SessaoDoDispositivoFechada, avisoSessao.ToString(), EventLevel.Critical).WithSync();
                return;
            }
            this.sessaoDoDispositivo = sessao;
            var identidadeDispositivoControlando = new IdentidadeDispositivoControlando(this.sessaoDoDispositivo.Identidade.IdentidadeDispositivo, identidadeTipoControlador);
            // First attempt is a plain lookup; the controller type's Valor is cast to the fertil
            // controller type, and the same device identity is passed for both device arguments.
            var resposta =  await RepositorioDispositivoControlandoFertil.Obter(this.bus, identidadeDispositivoControlando.IdentidadeDispositivo, identidadeDispositivoControlando.IdentidadeDispositivo, (IdentidadeTipoControladorFertil)identidadeTipoControlador.Valor).WithSync();
            if (!resposta.TryGetValue(out this.dispositivoControlando, out var aviso))
            {
                // The controlling device could not be read, so the applying device must be
                // obtainable or creatable before a controlling device is initialised for it.
                var dispositivoAplicando = await RepositorioDispositivoAplicandoFertil.ObterOuInicializar(this.bus, identidadeDispositivoControlando.IdentidadeDispositivo, identidadeDispositivoControlando.IdentidadeDispositivo).WithSync();
                if (!dispositivoAplicando.TryGetValue(out var _, out var aviso2))
                {
                    await this.messageDialog.ShowAsync("dispositivo Aplicando esta desconectado", aviso2.ToString(), EventLevel.Critical).WithSync();
                    return;
                }

                // Second attempt gets or creates the controlling device, passing a Metre(3) value
                // for initialisation, and overwrites the failed response.
                resposta = await RepositorioDispositivoControlandoFertil.ObterOuInicializar(this.bus, identidadeDispositivoControlando.IdentidadeDispositivo, identidadeDispositivoControlando.IdentidadeDispositivo, (IdentidadeTipoControladorFertil)identidadeTipoControlador.Valor, new Metre(3)).WithSync();
                if (!resposta.TryGetValue(out this.dispositivoControlando, out aviso))
                {
                    await this.messageDialog.ShowAsync(StringsFertil.DispositivoControlandoNaoEncontrado, aviso.ToString(), EventLevel.Critical).WithSync();
                    return;
                }
            }
            // Covers a call that succeeds but still yields a null device; in that case the screen
            // closes itself after the dialog.
            if (this.dispositivoControlando == null)
            {
                await this.messageDialog.ShowAsync(StringsFertil.DispositivoControlandoNaoEncontrado, avisoSessao.ToString(), EventLevel.Critical).WithSync();
                await this.navigationController.PopAsync(this).WithSync();
            }
            else
            {
                await CarregarTrabalhoPorAplicacao().WithSync();
                // The load above assigns doses and maps, so the change flags are cleared
                // afterwards and the loaded state starts out unchanged.
                this.Produto1.Alterado = false;
                this.Produto2.Alterado = false;
                this.Produto3.Alterado = false;
            }
        }

        /// <summary>
        /// Runs only when controller, session and job identity are all set. For each product, the
        /// job's sensor average wins when present and positive; otherwise the controller's stored
        /// dose is used, and null becomes 0. Example: DoseTeoricaUm.Media = 0 with Dose1 = 12 gives
        /// Produto1.Dose = 12; with Dose1 null it gives 0.
        /// </summary>
        private async Task CarregarTrabalhoPorAplicacao()
        {
            if (this.dispositivoControlando != null && this.sessaoDoDispositivo != null && this.identidadeTrabalho != null)
            {
                var obterTrabalhoPorAplicacao = await RepositorioTrabalhoPorAplicacaoFertil.ObterOuInicializar(this.bus, this.sessaoDoDispositivo.Identidade.IdentidadeDispositivo, this.identidadeTrabalho).WithSync();

                if (obterTrabalhoPorAplicacao.TryGetValue(out var trabalhoPorAplicacaoFertil, out var avisoTrabalhoPorAplicacao))
                {
                    // Keeps a general job object that FuncaoSalvar later updates and sends back
                    // over the bus.
                    this.trabalhoPorAplicacao = trabalhoPorAplicacaoFertil.CriarTrabalhoPorAplicacao();

                    if (trabalhoPorAplicacaoFertil.MetaSensor.DoseTeoricaUm != null && trabalhoPorAplicacaoFertil.MetaSensor.DoseTeoricaUm.Media > 0)
                    {
                        this.Produto1.Dose = trabalhoPorAplicacaoFertil.MetaSensor.DoseTeoricaUm.Media;
                    }
                    else
                    {
                        this.Produto1.Dose = this.dispositivoControlando.Parametros.Dose1 ?? 0;
                    }
                    if (trabalhoPorAplicacaoFertil.MetaSensor.DoseTeoricaDois != null && trabalhoPorAplicacaoFertil.MetaSensor.DoseTeoricaDois.Media > 0)
                    {
                        this.Produto2.Dose = trabalhoPorAplicacaoFertil.MetaSensor.DoseTeoricaDois.Media;
                    }
                    else
                    {
                        this.Produto2.Dose = this.dispositivoControlando.Parametros.Dose2 ?? 0;
                    }
                    if (trabalhoPorAplicacaoFertil.MetaSensor.DoseTeoricaTres != null && trabalhoPorAplicacaoFertil.MetaSensor.DoseTeoricaTres.Media > 0)
                    {
                        this.Produto3.Dose = trabalhoPorAplicacaoFertil.MetaSensor.DoseTeoricaTres.Media;
                    }
                    else
                        this.Produto3.Dose = this.dispositivoControlando.Parametros.Dose3 ?? 0;

                    // Maps are read only when the job holds planning data; otherwise the shapes,
                    // zone and computed values are left as they were.
                    if (trabalhoPorAplicacaoFertil.InformacaoPlanejamento.Data.Any())
                    {
                        var consulta = new ObterInformacaoTrabalho<InformacaoComTresShapesPoligono>(this.sessaoDoDispositivo.Identidade.IdentidadeDispositivo, trabalhoPorAplicacaoFertil.InformacaoPlanejamento);
                        var resultado = await this.bus.Send(consulta).WithSync();
                        // A shape is kept only when it has at least one polygon, so a later
                        // CalcularZona can index Poligonos[0]; any failure or warning clears all
                        // three.
                        if (resultado.TryGetValue(out var informacaoComTresShapes, out var avisoShapeProduto) && avisoShapeProduto == AvisosTrabalho.Nenhum)
                        {
                            this.Produto1.InformacaoShapePoligono = informacaoComTresShapes.ShapePoligono1.Poligonos.Count > 0? informacaoComTresShapes.ShapePoligono1 : null;
                            this.Produto2.InformacaoShapePoligono = informacaoComTresShapes.ShapePoligono2.Poligonos.Count > 0 ? informacaoComTresShapes.ShapePoligono2 : null;
                            this.Produto3.InformacaoShapePoligono = informacaoComTresShapes.ShapePoligono3.Poligonos.Count > 0 ? informacaoComTresShapes.ShapePoligono3 : null;
                        }
                        else
                        {
                            this.Produto1.InformacaoShapePoligono = null;
                            this.Produto2.InformacaoShapePoligono = null;
                            this.Produto3.InformacaoShapePoligono = null;
                        }
                        // The zone must be set on the products before CalcularValores runs for
                        // each of them.
                        CalcularZona();
                        this.Produto1.CalcularValores();
                        this.Produto2.CalcularValores();
                        this.Produto3.CalcularValores();
                    }
                }
                else
                {
                    // If the job cannot be obtained or created, only the controller's stored doses
                    // are shown, and trabalhoPorAplicacao stays null.
                    this.Produto1.Dose = this.dispositivoControlando.Parametros.Dose1 ?? 0;
                    this.Produto2.Dose = this.dispositivoControlando.Parametros.Dose2 ?? 0;
                    this.Produto3.Dose = this.dispositivoControlando.Parametros.Dose3 ?? 0;
                }
            }
        }

        /// <summary>
        /// Picks the first product, in order 1, 2, 3, that has a map and uses the first point of
        /// its first polygon. The zone is created only while it is null, so an existing zone is
        /// kept even if the product it came from later loses its map while another keeps one.
        /// Example: zone taken from Produto1, then Produto1 removed and Produto2 imported, keeps
        /// Produto1's zone.
        /// </summary>
        private void CalcularZona()
        {
            if (this.Produto1.InformacaoShapePoligono != null)
            {
                if (this.zona == null)
                    this.zona = new UtmZoneRelative(this.Produto1.InformacaoShapePoligono.Poligonos[0].Poligono.GeoPolyLine2D.Points[0]);
            }
            else if (this.Produto2.InformacaoShapePoligono != null)
            {
                if (this.zona == null)
                    this.zona = new UtmZoneRelative(this.Produto2.InformacaoShapePoligono.Poligonos[0].Poligono.GeoPolyLine2D.Points[0]);
            }
            else if (this.Produto3.InformacaoShapePoligono != null)
            {
                if (this.zona == null)
                    this.zona = new UtmZoneRelative(this.Produto3.InformacaoShapePoligono.Poligonos[0].Poligono.GeoPolyLine2D.Points[0]);
            }
            else
            {
                // Only when no product has a map is the zone reset, so the next import picks a
                // fresh origin.
                this.zona = null;
            }
            // All three products share the same zone instance, or all get null.
            this.Produto1.Zona = this.Produto2.Zona = this.Produto3.Zona = this.zona;
        }

        /// <summary>
        /// The command parameter "1", "2" or "3" selects the target product. Both .shp and .dbf
        /// contents must be present and non-empty; otherwise nothing happens and no message is
        /// shown.
        /// </summary>
        private async Task FuncaoComandoImportarMapaProduto(object? obj)
        {
            var (shp, dbf, _) = await this.openShapeFileDialog.OpenShapeFileAsync().WithSync();

            if (shp != null && shp.Length > 0 && dbf != null && dbf.Length > 0)
            {
                var shapeMap = ShapefileParser.ReadShapeFile(shp, dbf);
                var listOfPolyline = shapeMap.Shapes.OfType<PolygonShape>().ToList();
                // Files with no polygon shapes are rejected before any product is touched.
                if (listOfPolyline.Count == 0)
                {
                    await this.messageDialog.ShowAsync(StringsFertil.PopUpAtencaoDoseShapeNaoTemPoligonos, StringsFertil.PopupTesteTitle, EventLevel.Critical).WithSync();
                    return;
                }
                var info = shapeMap.ToInformacaoShapePoligono();
                // Each branch checks the new map against the other two products. If either
                // distance exceeds distanciaTest, the import is refused and the product is left
                // unchanged. Example: with distanciaTest = 100000, values of 150000 and 0 refuse
                // the import.
                if (obj is "1")
                {
                    double distancia = this.Produto2.ValidarDistanciaMetros(info);
                    double distancia2 = this.Produto3.ValidarDistanciaMetros(info);
                    if (distancia > distanciaTest || distancia2 > distanciaTest)
                    {
                        await this.messageDialog.ShowAsync(StringsFertil.PopUpAtencaoDoseShapeEmFazendasDiferentesP1 + "\n" + StringsFertil.PopUpAtencaoDoseShapeEmFazendasDiferentesP2,
                                                           StringsFertil.PopupTesteTitle,
                                                           EventLevel.Critical).WithSync();
                        return;
                    }
                    // Marking Alterado makes FuncaoSalvar serialise the maps even if all shapes
                    // were later removed.
                    this.Produto1.InformacaoShapePoligono = info;
                    this.Produto1.Alterado = true;

                }
                else if (obj is "2")
                {
                    double distancia = this.Produto1.ValidarDistanciaMetros(info);
                    double distancia2 = this.Produto3.ValidarDistanciaMetros(info);
                    if (distancia > distanciaTest || distancia2 > distanciaTest)
                    {
                        await this.messageDialog.ShowAsync(StringsFertil.PopUpAtencaoDoseShapeEmFazendasDiferentesP1 + "\n" + StringsFertil.PopUpAtencaoDoseShapeEmFazendasDiferentesP2,
                                                           StringsFertil.PopupTesteTitle,
                                                           EventLevel.Critical).WithSync();
                        return;
                    }
                    this.Produto2.InformacaoShapePoligono = info;
                    this.Produto2.Alterado = true;
                }
                else if (obj is "3")
                {
                    double distancia = this.Produto2.ValidarDistanciaMetros(info);
                    double distancia2 = this.Produto1.ValidarDistanciaMetros(info);
                    if (distancia > distanciaTest || distancia2 > distanciaTest)
                    {
                        await this.messageDialog.ShowAsync(StringsFertil.PopUpAtencaoDoseShapeEmFazendasDiferentesP1 + "\n" + StringsFertil.PopUpAtencaoDoseShapeEmFazendasDiferentesP2,
                                                           StringsFertil.PopupTesteTitle,
                                                           EventLevel.Critical).WithSync();
                        return;
                    }
                        this.Produto3.InformacaoShapePoligono = info;
                    this.Produto3.Alterado = true;
                }
                // Runs for any parameter that passed the file checks, even one matching no
                // product, and recomputes the shared zone and every product's values.
                CalcularZona();
                this.Produto1.CalcularValores();
                this.Produto2.CalcularValores();
                this.Produto3.CalcularValores();
            }
        }

        /// <summary>
        /// Synchronous reset of one product's map selection, map and statistics, chosen by "1", "2"
        /// or "3". The product is marked changed so the removal is saved. The shared zone is not
        /// recomputed here.
        /// </summary>
        private Task FuncaoComandoRemoverMapaProduto(object? obj)
        {
            if (obj is "1")
            {
                this.Produto1.ColumnasMapaProduto.Clear();
                this.Produto1.ColumnaSelecionadaMapaProduto = null;
                this.Produto1.InformacaoShapePoligono = null;
                this.Produto1.MaximaProduto = 0;
                this.Produto1.MinimaProduto = 0;
                this.Produto1.MediaProduto = 0;
                this.Produto1.Alterado = true;
            }
            else if (obj is "2")
            {
                this.Produto2.ColumnasMapaProduto.Clear();
                this.Produto2.ColumnaSelecionadaMapaProduto = null;
                this.Produto2.InformacaoShapePoligono = null;
                this.Produto2.MaximaProduto = 0;
                this.Produto2.MinimaProduto = 0;
                this.Produto2.MediaProduto = 0;
                this.Produto2.Alterado = true;
            }
            else if (obj is "3")
            {
                this.Produto3.ColumnasMapaProduto.Clear();
                this.Produto3.ColumnaSelecionadaMapaProduto = null;
                this.Produto3.InformacaoShapePoligono = null;
                this.Produto3.MaximaProduto = 0;
                this.Produto3.MinimaProduto = 0;
                this.Produto3.MediaProduto = 0;
                this.Produto3.Alterado = true;
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Order matters. The controlling device is saved first, and a failure there stops before
        /// the job is touched. The job is then updated only when it was loaded. The success message
        /// and the clearing of change flags come last.
        /// </summary>
        private async Task FuncaoSalvar()
        {
            if (this.sessaoDoDispositivo == null)
            {
                await this.messageDialog.ShowAsync(StringsFertil.SessaoDoDispositivoFechada, StringsFertil.Erro, EventLevel.Critical).WithSync();
                return;
            }
            if (this.dispositivoControlando == null)
            {
                await this.messageDialog.ShowAsync(StringsFertil.DispositivoControlandoENulo, StringsFertil.Erro, EventLevel.Critical).WithSync();
                return;
            }
            // The current doses are copied into the controller parameters, which
            // CarregarTrabalhoPorAplicacao falls back to on the next load.
            this.dispositivoControlando.Parametros.Dose1 = this.Produto1.Dose;
            this.dispositivoControlando.Parametros.Dose2 = this.Produto2.Dose;
            this.dispositivoControlando.Parametros.Dose3 = this.Produto3.Dose;
            var resposta = await RepositorioDispositivoControlandoFertil.Alterar(this.bus, this.dispositivoControlando.Identidade.IdentidadeDispositivo, this.dispositivoControlando).WithSync();

            if (resposta != AvisosDispositivoControlando.Nenhum)
            {
                await this.messageDialog.ShowAsync(StringsFertil.ErroAoSalvarODispositivoControlando, resposta.ToString(), EventLevel.Critical).WithSync();
                return;
            }
            if (this.trabalhoPorAplicacao != null)
            {
                // Shows the busy state before the long work; every later failure path lowers it
                // again.
                this.BordeTravarShown = true;

                // The 1 ms await yields after raising the flag and before the map conversion
                // starts.
                await Task.Delay(1).WithSync();

                // Maps are serialised when any product has a map or any product was changed, so a
                // removal still writes empty maps to the job.
                if (this.Produto1?.InformacaoShapePoligono != null || this.Produto1?.Alterado == true || this.Produto2?.InformacaoShapePoligono != null || this.Produto2?.Alterado == true || this.Produto3?.InformacaoShapePoligono != null || this.Produto3?.Alterado == true)
                {
                    // Replaces each stored map with its converted form, as built by CarregarShape,
                    // before serialising.
                    this.Produto1.InformacaoShapePoligono = CarregarShape(this.Produto1.InformacaoShapePoligono, this.Produto1.ColumnaSelecionadaMapaProduto);
                    this.Produto2.InformacaoShapePoligono = CarregarShape(this.Produto2.InformacaoShapePoligono, this.Produto2.ColumnaSelecionadaMapaProduto);
                    this.Produto3.InformacaoShapePoligono = CarregarShape(this.Produto3.InformacaoShapePoligono, this.Produto3.ColumnaSelecionadaMapaProduto);

                    // Products without a map are sent as an empty InformacaoShapePoligono so the
                    // container always holds three entries.
                    var infoSerializada = new ObterInformacaoSerializada<InformacaoComTresShapesPoligono>(this.sessaoDoDispositivo.Identidade.IdentidadeDispositivo, new InformacaoComTresShapesPoligono(this.Produto1.InformacaoShapePoligono ?? new InformacaoShapePoligono(),
                                                                                                                                                                                                             this.Produto2.InformacaoShapePoligono ?? new InformacaoShapePoligono(),
                                                                                                                                                                                                             this.Produto3.InformacaoShapePoligono ?? new InformacaoShapePoligono()));
                    var resultadoSerializacao = await this.bus.Send(infoSerializada).WithSync();
                    // Only a successful, warning-free, non-null result replaces the job's planning
                    // information.
                    if (resultadoSerializacao.TryGetValue(out var informacaoSerializada, out var avisoSerializacao) && avisoSerializacao == AvisosTrabalho.Nenhum && informacaoSerializada != null)
                    {
                        this.trabalhoPorAplicacao.InformacaoPlanejamento = informacaoSerializada;
                    }
                    else
                    {
                        this.BordeTravarShown = false;
                        await this.messageDialog.ShowAsync(StringsFertil.ErroAoSalvarConfiguracaoDeDoseTeorica, avisoSerializacao.ToString(), EventLevel.Critical).WithSync();
                        return;
                    }
                }
                // The job is sent back even when no map changed, carrying the planning information
                // it was loaded with.
                var aviso = await this.bus.Send(new AlterarTrabalhoPorAplicacao(this.sessaoDoDispositivo.Identidade.IdentidadeDispositivo, this.trabalhoPorAplicacao)).WithSync();
                if (aviso != AvisosTrabalhoPorAplicacao.Nenhum)
                {
                    this.BordeTravarShown = false;
                    await this.messageDialog.ShowAsync(StringsFertil.ErroAoSalvarConfiguracaoDeDoseTeorica, aviso.ToString(), EventLevel.Critical).WithSync();
                    return;
                }
            }
            // Runs the success callback through the captured context. Because the callback is
            // async void, Send returns once the dialog await yields, so the flags below may be
            // cleared before the dialog closes.
            this.SynchronizationContext.Send(SendOrPostCallback, null);
            this.Produto1.Alterado = false;
            this.Produto2.Alterado = false;
            this.Produto3.Alterado = false;
        }

        /// <summary>
        /// Builds a new map with one polygon per input polygon. Each polygon carries the value of
        /// the column named by the source's Coluna setting as the second ShapePoligono argument,
        /// and zeros for the other four. The coluna string only sets NomeColuna1, falling back to
        /// "Coluna 1". Returns null for a null input.
        /// </summary>
        private InformacaoShapePoligono? CarregarShape(InformacaoShapePoligono? informacaoShapePoligono, string? coluna)
        {
            if (informacaoShapePoligono == null)
            {
                return null;
            }
            else
            {
                var informacaoShapePoligonoParaTrabalhor = new InformacaoShapePoligono();
                for (int i = 0; i < informacaoShapePoligono.Poligonos.Count; i++)
                {
                    // Stays 0 when Coluna matches none of the five cases. Example: Coluna3 with a
                    // polygon value of 120 yields a polygon carrying 120 followed by four zeros.
                    float comando = 0;
                    if (informacaoShapePoligono.Coluna == ColunaSelecionada.Coluna1)
                    {
                        comando = informacaoShapePoligono.Poligonos[i].Coluna1;
                    }
                    else if (informacaoShapePoligono.Coluna == ColunaSelecionada.Coluna2)
                    {
                        comando = informacaoShapePoligono.Poligonos[i].Coluna2;
                    }
                    else if (informacaoShapePoligono.Coluna == ColunaSelecionada.Coluna3)
                    {
                        comando = informacaoShapePoligono.Poligonos[i].Coluna3;
                    }
                    else if (informacaoShapePoligono.Coluna == ColunaSelecionada.Coluna4)
                    {
                        comando = informacaoShapePoligono.Poligonos[i].Coluna4;
                    }
                    else if (informacaoShapePoligono.Coluna == ColunaSelecionada.Coluna5)
                    {
                        comando = informacaoShapePoligono.Poligonos[i].Coluna5;
                    }

                    var poligono = new ShapePoligono(informacaoShapePoligono.Poligonos[i].Poligono, comando, 0, 0, 0, 0);
                    informacaoShapePoligonoParaTrabalhor.Poligonos.Add(poligono);
                }
                // Only visibility and legend are copied from the source; its Coluna setting is not
                // carried over.
                informacaoShapePoligonoParaTrabalhor.Visivel = informacaoShapePoligono.Visivel;
                informacaoShapePoligonoParaTrabalhor.Legenda = informacaoShapePoligono.Legenda;
                informacaoShapePoligonoParaTrabalhor.NomeColuna1 = coluna ?? "Coluna 1";
                return informacaoShapePoligonoParaTrabalhor;
            }
        }

        /// <summary>
        /// Callback for SynchronizationContext.Send in FuncaoSalvar. It lowers the busy flag and
        /// shows the success dialog, adding the note about the controlling device only when no job
        /// was saved.
        /// </summary>
        private async void SendOrPostCallback(object? test)
        {
            this.BordeTravarShown = false;
            string soNoDispositivoControlando = this.trabalhoPorAplicacao != null ? string.Empty : "\n" + StringsFertil.NoDispositivoControlando;
            await this.messageDialog.ShowAsync(StringsFertil.ConfiguracoesSalvas + soNoDispositivoControlando, StringsFertil.Sucesso, EventLevel.Critical).WithSync();
        }

        /// <summary>
        /// Sends converted copies to the map screen, so the map screen never receives this screen's
        /// product objects. Only name, zone and map are filled in each copy.
        /// </summary>
        private async Task FuncaoNavegarMapa(object? produto)
        {
            ModeloApresentacaoConfiguracaoProduto p1Envio = new() { NomeDoProduto = this.Produto1.NomeDoProduto, Zona = this.Produto1.Zona };
            ModeloApresentacaoConfiguracaoProduto p2Envio = new() { NomeDoProduto = this.Produto2.NomeDoProduto, Zona = this.Produto2.Zona };
            ModeloApresentacaoConfiguracaoProduto p3Envio = new() { NomeDoProduto = this.Produto3.NomeDoProduto, Zona = this.Produto3.Zona };

            p1Envio.InformacaoShapePoligono = this.Produto1.InformacaoShapePoligono == null ? null : CarregarShape(this.Produto1.InformacaoShapePoligono, this.Produto1.ColumnaSelecionadaMapaProduto);
            p2Envio.InformacaoShapePoligono = this.Produto2.InformacaoShapePoligono == null ? null : CarregarShape(this.Produto2.InformacaoShapePoligono, this.Produto2.ColumnaSelecionadaMapaProduto);
            p3Envio.InformacaoShapePoligono = this.Produto3.InformacaoShapePoligono == null ? null : CarregarShape(this.Produto3.InformacaoShapePoligono, this.Produto3.ColumnaSelecionadaMapaProduto);

            // Creates a fresh map presenter from the factory for each navigation and passes the
            // copies in product order 1, 2, 3.
            await this.navigationController.PushAsync(this.fabricaApresentacaoDoseTeoricaMapa.Create(), new ModeloApresentacaoConfiguracaoProduto[] { p1Envio, p2Envio, p3Envio }).WithSync();
        }

        /// <summary>
        /// Closes this screen without saving; unsaved changes are dropped.
        /// </summary>
        private async Task Voltar()
        {
            await this.navigationController.PopAsync(this).WithSync();
        }
    }
}
