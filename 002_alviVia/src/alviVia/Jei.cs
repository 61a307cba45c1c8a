/*
 * Base type whose Ih returns false unless a subclass overrides it.
 */
namespace alviVia{
internal class Jei : Jqr {
public virtual bool Ih(string nameOrId){
return false;
}
public Jei(){
}
}
}
