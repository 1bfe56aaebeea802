/*
 * An empty class with no members, so it carries no data.
 */
namespace Integration.Fornecedores.UPS
{
    public class DropLocation
    {
    }
}
