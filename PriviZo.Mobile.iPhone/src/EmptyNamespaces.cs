// Namespaces that the files name in using lines; nothing is used from them.
namespace PriviZo.Utility { }
namespace PriviZo.SDK.Platform.Siphon.Windows { }
namespace PriviZo.Mobile.Comm { }
namespace PriviZo.Mobile.Comm.Data { }
namespace PriviZo.Mobile.iPhone.SMS { }
