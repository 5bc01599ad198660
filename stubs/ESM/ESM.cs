// Stand-in for the outside "ESM" package that DailyRewardController.cs imports (ESM, ESM.Data):
// the package can't be had and nothing from it is used, so only its namespaces are here.
namespace ESM { internal static class Placeholder { } }
namespace ESM.Data { internal static class Placeholder { } }
