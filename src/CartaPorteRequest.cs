/*
 * Pairs a barcode with the User making the request.
 */
namespace Integration.WebService
{
    public class CartaPorteRequest
    {
        public string Barcode { get; set; }
        public User user { get; set; }
    }
}
