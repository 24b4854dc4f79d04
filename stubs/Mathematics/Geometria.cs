// Stand-in for the maker's Solribex.Mathematics geometry, geographic model and shape maps, handing area and shapefiles to NetTopologySuite and UTM to ProjNET.
using NetTopologySuite.Geometries;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;

namespace Solribex.Mathematics.Model.Geometry.DoublePrecision
{
    public readonly record struct Point2D(double X, double Y);

    public sealed class Polygon2D(Point2D[] pontos)
    {
        public IReadOnlyList<Point2D> Points => pontos;

        public double Area()
        {
            if (pontos.Length < 3)
                return 0;
            var anel = pontos.Append(pontos[0]).Select(p => new Coordinate(p.X, p.Y)).ToArray();
            return new GeometryFactory().CreatePolygon(anel).Area;
        }
    }
}

namespace Solribex.Mathematics.Model.Geographic
{
    using Solribex.Mathematics.Model.Geometry.DoublePrecision;

    public readonly record struct GeoPoint(double Latitude, double Longitude);

    public sealed record GeoPolyLine2D(IReadOnlyList<GeoPoint> Points);

    public sealed record GeoPolygon2D(GeoPolyLine2D GeoPolyLine2D)
    {
        public GeoPoint this[int indice] => GeoPolyLine2D.Points[indice];
    }

    public sealed class UtmZoneRelative
    {
        private readonly ICoordinateTransformation transformacao;

        public UtmZoneRelative(GeoPoint origem)
        {
            var zona = (int)Math.Floor((origem.Longitude + 180) / 6) + 1;
            var utm = ProjectedCoordinateSystem.WGS84_UTM(zona, origem.Latitude >= 0);
            transformacao = new CoordinateTransformationFactory().CreateFromCoordinateSystems(GeographicCoordinateSystem.WGS84, utm);
        }

        public Point2D? ConvertGeoToUtm(GeoPoint ponto)
        {
            var (x, y) = transformacao.MathTransform.Transform(ponto.Longitude, ponto.Latitude);
            return double.IsFinite(x) && double.IsFinite(y) ? new Point2D(x, y) : null;
        }
    }
}

namespace Solribex.Mathematics.Model.GeoMapping
{
    using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Trabalhos.Dados;
    using Solribex.Mathematics.Model.Geographic;

    public enum ShapeType
    {
        Point,
        Line,
        Polygon
    }

    public sealed class ShapeMap(ShapeType tipo = ShapeType.Polygon)
    {
        public ShapeMap(string caminho) : this(ShapeType.Polygon)
        {
            foreach (var feicao in NetTopologySuite.IO.Esri.Shapefile.ReadAllFeatures(caminho))
            {
                var valores = feicao.Attributes.GetValues().Where(v => v is IConvertible and not string).Select(Convert.ToSingle).ToArray();
                foreach (var poligono in Poligonos2D(feicao.Geometry))
                    Poligonos.Add(new ShapePoligono
                    {
                        Poligono = new GeoPolygon2D(new GeoPolyLine2D([.. poligono.ExteriorRing.Coordinates.Select(c => new GeoPoint(c.Y, c.X))])),
                        Coluna1 = valores.ElementAtOrDefault(0),
                        Coluna2 = valores.ElementAtOrDefault(1),
                        Coluna3 = valores.ElementAtOrDefault(2),
                        Coluna4 = valores.ElementAtOrDefault(3),
                        Coluna5 = valores.ElementAtOrDefault(4)
                    });
            }
        }

        public ShapeType Tipo => tipo;

        public List<ShapePoligono> Poligonos { get; } = [];

        private static IEnumerable<Polygon> Poligonos2D(NetTopologySuite.Geometries.Geometry geometria) => geometria switch
        {
            Polygon poligono => [poligono],
            MultiPolygon multiplo => multiplo.Geometries.OfType<Polygon>(),
            _ => []
        };

        public InformacaoShapePoligono ToInformacaoShapePoligono() => new() { Poligonos = [.. Poligonos] };
    }
}
