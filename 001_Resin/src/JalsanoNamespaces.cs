// Namespaces of the Jalsano library that pages import and use nothing from.
namespace Jalsano.Media { }
namespace Jalsano.Utilities.Validation { }
namespace Jalsano.Data.ConnectionManager { }
