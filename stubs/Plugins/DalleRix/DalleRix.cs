// Stand-in for the DalleRix namespace: the game imports it and uses nothing from it.
namespace DalleRix { internal class Placeholder { } }
