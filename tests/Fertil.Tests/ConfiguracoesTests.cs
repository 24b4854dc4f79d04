/*
 * Runs the Fertil installation, operation and maintenance screens end to end inside an Ambiente.
 * The tests press their commands and then read the hydraulic controller record and the spreader
 * application record back through the bus. Values typed on separate screens are checked together
 * in the same stored record. The tests also check how the position-sensor selection manages the
 * emulated electronics, and which motor buttons the maintenance menu offers for each controller
 * type.
 */
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.DispositivoAplicativos;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.DispositivosControlando;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.InicializacaoDados;
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicao.Dados;
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloSimulado.ModuloBasico;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.TiposControlador;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.Configuracao;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.Configuracao.Instalacao.Instalacao;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.Configuracao.Manutencao;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.Utils;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloHidraulicoAplicativo;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.TelasMenus;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.TelasGeraisDeConfiguracao;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using Void = Solribex.Void;

namespace Fertil.Tests;

public class ConfiguracoesTests
{
    /// <summary>
    /// Fills the tank, application, dose and motor screens in turn. It then asserts that every
    /// value was saved into the one hydraulic record and into the application record.
    /// </summary>
    [Fact]
    public void TelasDeInstalacaoEManutencaoCarregamESalvamNoRegistro()
    {
        var ambiente = new Ambiente();
        var inicial = ambiente.EscolherTipo(1);
        var bus = ambiente.Composicao.Bus;
        var dispositivo = ambiente.Composicao.Registro.IdentidadeDispositivo;

        ambiente.Pressionar(inicial.BtnInstalar);
        var menu = ambiente.Tela<ModeloApresentacaoTelaSelecaoInstalacaoFertil>();
        ambiente.Pressionar(menu.BtnInstalacao);
        var instalacao = ambiente.Tela<ModeloApresentacaoTelaSelecaoInstalacaoInstalacaoFertil>();

        ambiente.Pressionar(instalacao.BtnTanque);
        var tanque = ambiente.Tela<ModeloApresentacaoConfiguracaoDoReservatorio>();
        ambiente.Pressionar(tanque.ComandoSalvar);
        // This save happens before any field is edited. The stored alarm level must still be 0 at
        // this point.
        Assert.Equal(0f, ambiente.Obter(() => RepositorioDispositivoControlandoFertil.Obter(bus, dispositivo, dispositivo, IdentidadeTipoControladorFertil.Hidraulico))
            .Value.Parametros.NivelDoAlarme);
        // The later assertion expects a NivelDoAlarme of 20. That matches the 100 kg alarm out of
        // a 500 kg tank expressed as a percentage.
        tanque.CapacidadeDoTanque = 500;
        tanque.KgNivelAlarme = 100;
        ambiente.Pressionar(tanque.ComandoSalvar);
        ambiente.Pressionar(tanque.ComandoVoltar);
        // Runs the capacity screen directly, not through a menu, with a one-element array holding
        // the hydraulic controller-type identity. The second tank's fields are zeroed so that the
        // final check can expect PorcentagemNivelDoAlarmeP2 to be 0.
        var tanques = ambiente.Rodar<ModeloApresentacaoConfiguracaoCapacidadeDoReservatorio, IdentidadeTipoControlador[], Void>(new(bus, ambiente.Dialogo,
            ambiente.Composicao.Navegacao), [RepositorioDispositivoControlandoFertil.Identidade(dispositivo, IdentidadeTipoControladorFertil.Hidraulico).IdentidadeTipoControlador]);
        (tanques.CapacidadeDoTanque2, tanques.KgNivelAlarmeP2) = (0, 0);
        ambiente.Pressionar(tanques.ComandoSalvar);
        ambiente.Pressionar(tanques.ComandoVoltar);

        ambiente.Pressionar(instalacao.BtnAplicativo);
        var aplicativo = ambiente.Tela<ModeloApresentacaoConfiguracaoDoAplicativo>();
        // A freshly chosen application type 1 is expected to have one section.
        Assert.Equal(1, aplicativo.QuantidadeSessao);
        aplicativo.RpmNoTesteDoMotor = 250;
        aplicativo.NomeProdutoP1 = "Ureia";
        ambiente.Pressionar(aplicativo.ComandoSalvar);
        ambiente.Pressionar(aplicativo.ComandoVoltar);
        // Reopening the screen must show 250. The value therefore has to come back from storage
        // and not from the earlier screen instance.
        ambiente.Pressionar(instalacao.BtnAplicativo);
        Assert.Equal(250f, ambiente.Tela<ModeloApresentacaoConfiguracaoDoAplicativo>().RpmNoTesteDoMotor);
        ambiente.Pressionar(ambiente.Tela<ModeloApresentacaoConfiguracaoDoAplicativo>().ComandoVoltar);
        ambiente.Pressionar(instalacao.ComandoVoltar);

        ambiente.Pressionar(menu.BtnOperacao);
        ambiente.Pressionar(ambiente.Tela<ModeloApresentacaoTelaSelecaoInstalacaoOperacaoFertil>().BtnDoses);
        var doses = ambiente.Tela<ModeloApresentacaoConfiguracaoDoseTeoricaHidraulico>();
        (doses.Dose1, doses.Dose2, doses.Dose3) = (150, 0, 90);
        // Counts DispositivoControlandoAlterado events only while the handler is registered. A
        // dose save must publish exactly one of them.
        var gravacoes = 0;
        using (bus.RegisterEventHandler<DispositivoControlandoAlterado>((_, _) => { gravacoes++; return Task.CompletedTask; }))
            ambiente.Pressionar(doses.ComandoSalvar);
        Assert.Equal(1, gravacoes);
        ambiente.Pressionar(doses.ComandoVoltar);
        ambiente.Pressionar(ambiente.Tela<ModeloApresentacaoTelaSelecaoInstalacaoOperacaoFertil>().ComandoVoltar);

        ambiente.Pressionar(menu.BtnManutencao);
        ambiente.Pressionar(ambiente.Tela<ModeloApresentacaoTelaSelecaoInstalacaoManutencaoFertil>().BtnConfiguracaoMotor);
        var motor = ambiente.Tela<ModeloApresentacaoConfiguracaoMotor>();
        // Opening the motor screen while all motor settings are still zero must produce exactly
        // one warning dialog, and nothing else recorded so far.
        Assert.Equal(["Atenção: Todas as configurações do motor estão zeradas"], ambiente.Dialogo.Mensagens);
        motor.Proporcional = 2;
        motor.QuantidadePulsosPorVolta = 60;
        ambiente.Pressionar(motor.ComandoSalvar);

        // Reads the hydraulic record once, after every screen has saved. Values from the tank,
        // application, dose and motor screens must all be present in it together.
        var controlando = ambiente.Obter(() => RepositorioDispositivoControlandoFertil.Obter(bus, dispositivo, dispositivo, IdentidadeTipoControladorFertil.Hidraulico));
        Assert.True(controlando.TryGetValue(out var dispositivoControlando, out _));
        Assert.Equal(500f, dispositivoControlando.Parametros.CapacidadeDoTanqueP1);
        Assert.Equal(20f, dispositivoControlando.Parametros.NivelDoAlarme);
        Assert.Equal(0f, dispositivoControlando.Parametros.PorcentagemNivelDoAlarmeP2);
        Assert.Equal("Ureia", dispositivoControlando.Parametros.NomeProdutoP1);
        Assert.Equal(2f, dispositivoControlando.Parametros.ProporcionalP1);
        Assert.Equal((150f, 0f, 90f), (dispositivoControlando.Parametros.Dose1, dispositivoControlando.Parametros.Dose2, dispositivoControlando.Parametros.Dose3));
        Assert.Equal(60f, dispositivoControlando.Parametros.QuantidadePulsosPorVoltaP1);
        var aplicativoGuardado = ambiente.Obter(() => RepositorioDispositivoAplicativoSpreader.ObterOuInicializar(bus, dispositivo, dispositivo));
        Assert.True(aplicativoGuardado.TryGetValue(out var dispositivoAplicativo, out _));
        Assert.Equal(250f, dispositivoAplicativo.Parametros.RpmCalibracao);
    }

    /// <summary>
    /// Seeds the application record with a GPS port and null baud rate and antenna type. It then
    /// checks which position sensors the selection leaves in the emulated electronics.
    /// </summary>
    [Fact]
    public void SensorDePosicaoSerialUsaOsDadosGuardadosECadaSensorLigadoEhDesligado()
    {
        var ambiente = new Ambiente();
        var bus = ambiente.Composicao.Bus;
        var dispositivo = ambiente.Composicao.Registro.IdentidadeDispositivo;
        var aplicativo = ambiente.Obter(() => RepositorioDispositivoAplicativoSpreader.ObterOuInicializar(bus, dispositivo, dispositivo)).Value;
        (aplicativo.Parametros.Porta, aplicativo.Parametros.Baudrate, aplicativo.Parametros.TipoAntena) = ("/dev/ttyGps", null, null);
        ambiente.Obter(() => RepositorioDispositivoAplicativoSpreader.Alterar(bus, dispositivo, aplicativo));
        var sessao = ambiente.Obter(() => bus.Send(new ObterSessaoDoDispositivo())).Value;
        var selecao = ambiente.Composicao.Container.Resolve<SelecaoTipoSensorPosicao>();
        // Starts the selection, runs the task to completion on the context, and then calls
        // GetResult so that any exception the selection threw fails the test.
        void Selecionar(Func<Task> selecionar)
        {
            var tarefa = selecionar();
            ambiente.Composicao.Contexto.Run(tarefa);
            tarefa.GetAwaiter().GetResult();
        }

        Selecionar(() => selecao.SelecionarTipoSensorPosicao(sessao, TipoSensorPosicao.PortaSerialGPGGA));
        // Selecting with the session must create exactly one precise serial sensor.
        var preciso = Assert.IsType<AlterarSensorPosicaoPrecisoSerial>(Assert.Single(ambiente.Composicao.Eletronica.SensoresPosicao));
        // The port comes from the stored record. The baud rate is 115200 even though the stored
        // value is null.
        Assert.Equal(("/dev/ttyGps", 115200u), (preciso.Porta, preciso.Baudrate));

        // These calls use the application and device overloads, with the flag both unset and
        // false, and the file-simulator type. After all of them, the single sensor must still be
        // the very same instance created above.
        Selecionar(() => selecao.SelecionarTipoSensorPosicao(aplicativo, TipoSensorPosicao.PortaSerialGPGGA));
        Selecionar(() => selecao.SelecionarTipoSensorPosicao(aplicativo, TipoSensorPosicao.PortaSerialGPGGA, false));
        Selecionar(() => selecao.SelecionarTipoSensorPosicao(dispositivo, TipoSensorPosicao.SimuladorArquivo));
        Selecionar(() => selecao.SelecionarTipoSensorPosicao(dispositivo, TipoSensorPosicao.SimuladorArquivo, false));
        Assert.Same(preciso, Assert.Single(ambiente.Composicao.Eletronica.SensoresPosicao));
    }

    /// <summary>
    /// Runs the maintenance menu for each controller type. It checks which motor button is shown
    /// and whether pressing it opens the motor screen.
    /// </summary>
    [Fact]
    public void MenuDeManutencaoMostraOMotorDoTipoDadoEAbreSuaConfiguracao()
    {
        var ambiente = new Ambiente();
        ambiente.IniciarTrabalho(1);
        var container = ambiente.Composicao.Container;
        var fabricaMotor = container.Resolve<Factory<PresenterBase<ModeloApresentacaoConfiguracaoMotor, IdentidadeTipoControlador[], Void>>>();
        // Builds the menu by hand. The same motor factory is passed for both motor arguments. The
        // menu is run with the controller-type identity for the given Fertil type on this device.
        ModeloApresentacaoTelaSelecaoMenuManutencao Menu(IdentidadeTipoControladorFertil tipo) =>
            ambiente.Rodar<ModeloApresentacaoTelaSelecaoMenuManutencao, IdentidadeTipoControlador, Void>(new(ambiente.Composicao.Navegacao, fabricaMotor,
                fabricaMotor, container.Resolve<Factory<PresenterBase<ModeloApresentacaoConfiguracaoSensorDeProfundidade, IdentidadeTipoControlador, Void>>>(),
                new ServicoStatusEletronicaFertil()), RepositorioDispositivoControlandoFertil.Identidade(ambiente.Composicao.Registro.IdentidadeDispositivo, tipo).IdentidadeTipoControlador);

        var posicional = Menu(IdentidadeTipoControladorFertil.Posicional);
        Assert.Equal((true, false), (posicional.ShowBotaoMotorPosicional, posicional.ShowBotaoMotorHidraulico));
        ambiente.Pressionar(posicional.BtnConfiguracaoMotor);
        // For the positional type, pressing the motor button must leave the menu itself on top.
        Assert.Same(posicional, ambiente.Topo);

        var hidraulico = Menu(IdentidadeTipoControladorFertil.Hidraulico);
        Assert.Equal((false, true), (hidraulico.ShowBotaoMotorPosicional, hidraulico.ShowBotaoMotorHidraulico));
        // For the hydraulic type, the same button opens the motor screen. A Proporcional of 3
        // saved there must land in the hydraulic record.
        ambiente.Pressionar(hidraulico.BtnConfiguracaoMotor);
        var motor = ambiente.Tela<ModeloApresentacaoConfiguracaoMotor>();
        motor.Proporcional = 3;
        ambiente.Pressionar(motor.ComandoSalvar);
        var bus = ambiente.Composicao.Bus;
        var dispositivo = ambiente.Composicao.Registro.IdentidadeDispositivo;
        var controlando = ambiente.Obter(() => RepositorioDispositivoControlandoFertil.Obter(bus, dispositivo, dispositivo, IdentidadeTipoControladorFertil.Hidraulico));
        Assert.Equal(3f, controlando.Value.Parametros.ProporcionalP1);
    }
}
