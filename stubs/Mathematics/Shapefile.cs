// Stand-in for the maker's shapefile import: the file dialog the terminal shows and a parser handing on to NetTopologySuite.
using Solribex.Mathematics.Model.GeoMapping;

namespace Solribex.Mathematics.Infraestrutura.Shapefile;

public abstract class OpenShapeFileDialog
{
    public abstract Task<(Stream? Shp, Stream? Dbf, Stream? Prj)> OpenShapeFileAsync();
}

public static class ShapefileParser
{
    public static ShapeMap ReadShapeFile(Stream shp, Stream dbf) => new(NetTopologySuite.IO.Esri.Shapefile.ReadAllFeatures(shp, dbf));
}
