/// <summary>
/// Identifies speaking characters by number, grouped in blocks of one hundred such as 100 to 105
/// and 200 to 201, with Default as zero.
/// </summary>
public enum SpeechCharacters
{
    Default = 0,

    Scientist = 100,
    ChatChat = 101,
    SnailUnused = 102,
    Student = 103,
    ToileUnused = 104,
    ChatZzz = 105,

    SeelBaby = 200,
    MeanBaby = 201,

    Gardener = 300,
    BizPlant = 301,
    Massager = 302,
    Acrobat = 303,

    MigzyBaby = 400,
    Rats = 401,
    Monkey = 402,
    RatKing = 403,
    Exterminator = 404,
    Famealy = 405,

    Newspaper = 500,
    Stalker = 501,
    Crimesters = 502,

    Gravestone = 600,
    Fruit = 601,
    Books = 602,
    Eggs = 603,
    Coin = 604
}
