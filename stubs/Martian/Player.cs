// Plain stand-in for the rest of the Martian game (a player of the round): not the game's code,
// only the fields the QA layer reads and the plain state its cheats change.
namespace Martian
{
    public class Player
    {
        public const int maxUpgradeLevel = 5;

        public int actorID;
        public bool isBot;
        public string nickname;
        public string teamName;
        public bool isClient;

        public int health = 100;
        public bool isKinematic;
        public bool invincible;
        public bool infiniTurbo;
        public int upgradeLevel;
        public bool hasEnemyFlag;
        public bool atEnemyBase;
    }
}
