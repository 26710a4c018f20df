/*
 * Supplies the ProductConfig through one synchronous Get call.
 */
namespace MedievalDesk.Core.Product;

public interface IProductConfigProvider
{
    ProductConfig Get();
}
