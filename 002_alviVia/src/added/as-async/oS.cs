namespace alviVia { internal interface oS { } }
