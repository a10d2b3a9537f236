/*
 * Names twelve record kinds, from items and customers to transactions, their details and system
 * information; values run from 0 to 11 in order.
 */
namespace VelvaTo.SQLServer.Views
{
    internal enum Entity
    {
        Item,
        Customer,
        CustomerAccountTransaction,
        SupplierAccountTransaction,
        BuyTransaction,
        BuyTransactionDetail,
        SaleTransaction,
        SaleTransactionDetail,
        StockTransaction,
        StockTransactionDetail,
        TenderTransaction,
        SystemInfo
    }
}
