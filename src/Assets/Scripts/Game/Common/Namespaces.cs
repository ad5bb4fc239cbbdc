// The game's namespaces that some files import while what they hold is not among these scripts.
namespace Common { }
namespace Common.Managers { }
namespace UI { }
namespace Data { }
namespace Extensions { }
