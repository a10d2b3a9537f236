/*
 * Internal list of business entities: items, customers, account transactions, buy, sale, stock and
 * tender transactions, and system info.
 */
namespace VelvaTo.SQLite.Views
{
    enum Entity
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
