// Stand-in for the terminal registry's identities (devices, apps, application types, controller types, jobs, sessions).
namespace Solribex.Dominio.Mensagens.ModuloCapacidade.Dados
{
    public sealed record IdentidadeDispositivo(int Valor = 1)
    {
        public static readonly IdentidadeDispositivo Nenhum = new(0);
    }
}

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.Aplicativos.Dados
{
    public sealed record IdentidadeAplicativo(int Valor);
}

namespace Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Aplicativos
{
    using Solribex.Maquina.Mensagens.ModuloCapacidade.Aplicativos.Dados;

    public static class FabricaIdentidadeAplicativo
    {
        public static readonly IdentidadeAplicativo Spreader = new(4);
    }
}

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.ConfiguracaoAplicativos.Dados
{
    using Solribex.Maquina.Mensagens.ModuloCapacidade.Aplicativos.Dados;

    public sealed record IdentidadeConfiguracaoAplicativo(IdentidadeAplicativo IdentidadeAplicativo, int Valor);
}

namespace Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados
{
    public sealed record IdentidadeTipoAplicacao(int Valor)
    {
        public static readonly IdentidadeTipoAplicacao Fertil = new(3);
    }
}

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.TiposAplicacao
{
    using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;

    public static class FabricaIdentidadeTipoAplicacao
    {
        public static IdentidadeTipoAplicacao Fertil => IdentidadeTipoAplicacao.Fertil;
    }
}

namespace Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados
{
    using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;

    public sealed record IdentidadeTipoControlador(IdentidadeTipoAplicacao IdentidadeTipoAplicacao, int Valor)
    {
        public IdentidadeTipoControlador() : this(new IdentidadeTipoAplicacao(0), 0)
        {
        }
    }
}

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados
{
    using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;

    public sealed record IdentidadeTrabalho(IdentidadeDispositivo IdentidadeDispositivo, int Valor)
    {
        public IdentidadeTrabalho() : this(IdentidadeDispositivo.Nenhum, 0)
        {
        }
    }

    public static class IdentidadeTrabalhoExtensions
    {
        public static IdentidadeTrabalho Clone(this IdentidadeTrabalho identidade) => identidade with { };
    }
}

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados
{
    using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;
    using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;

    public sealed record IdentidadeTrabalhoPorAplicacao(IdentidadeTrabalho IdentidadeTrabalho, IdentidadeTipoAplicacao IdentidadeTipoAplicacao);

    public static class IdentidadeTrabalhoPorAplicacaoExtensions
    {
        public static IdentidadeTrabalhoPorAplicacao Clone(this IdentidadeTrabalhoPorAplicacao identidade) => identidade with { };
    }
}

namespace Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados
{
    using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;

    public sealed record IdentidadeSessaoDoDispositivo(IdentidadeDispositivo IdentidadeDispositivo, int Valor)
    {
        public IdentidadeSessaoDoDispositivo() : this(IdentidadeDispositivo.Nenhum, 0)
        {
        }
    }
}

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.Clientes.Dados
{
    public sealed record IdentidadeCliente(int Valor);
}

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.Operadores.Dados
{
    public sealed record IdentidadeOperador(int Valor);
}

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.Veiculos.Dados
{
    public sealed record IdentidadeVeiculo(int Valor);
}
