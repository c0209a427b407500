/*
 * Declares an empty internal class with no fields, methods or database calls.
 */
using GenerarFacturas.GenerarFactura.Model;
using System.Data.SqlClient;
namespace GenerarFacturas.GenerarFactura.DataAccess
{
    class PedidoDA
    {
    }
}
