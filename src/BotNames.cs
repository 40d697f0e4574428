/// <summary>
/// Names the bots can get; GameManager picks distinct ones for the 19 bots.
/// </summary>
public static class BotNames
{
    internal static readonly string[] Names =
    {
        "SkyHunter", "RedBaron77", "Maverick", "IceQueen", "Goose", "Viper", "NightOwl", "Thunder",
        "Blaze", "Falcon", "Zorro", "Pixel", "Rocketeer", "Storm", "LuckyLuke", "Nova", "Ghost",
        "Kami", "Bolt", "Echo", "Rookie", "AceOfSpades", "Comet", "Jumper", "Sparrow", "Titan",
        "Wolfie", "Zephyr", "Hawkeye", "Cloudy"
    };
}
