/// <summary>
/// The player's currencies; MoneyManager keeps one amount and one save key per member.
/// </summary>
public enum InGameCurrencies
{
    Coins,
    Prem,
    Spins
}
