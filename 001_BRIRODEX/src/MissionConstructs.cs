// The namespace EnemyMonkey imports; none of its types are used by the files here, so it is
// declared empty.
namespace MissionConstructs
{
}
