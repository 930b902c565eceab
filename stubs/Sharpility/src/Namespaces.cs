// Stand-in for the package Sharpility: namespaces the program names in using lines only.
namespace Sharpility.Base { }
namespace Sharpility.Util { }
