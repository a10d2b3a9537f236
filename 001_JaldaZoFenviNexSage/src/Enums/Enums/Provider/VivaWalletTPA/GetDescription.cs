namespace Enums.Enums.Provider.VivaWalletTPA
{
    class GetDescription
    {

    }
}
