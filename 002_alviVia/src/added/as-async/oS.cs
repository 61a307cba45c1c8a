namespace alviVia { internal interface oS { void FireError(int code, string description); } }
