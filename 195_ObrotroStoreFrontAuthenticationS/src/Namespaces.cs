// A namespace that a using directive in this part names, though none of its types is used here:
// declaring it lets that directive resolve.
namespace Obrotro.StoreFront.Configuration { }
