LIST v.4
pagina1 ABS
taskplc ABS
