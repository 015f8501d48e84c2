STUBS = stubs/libshell32.so stubs/libuser32.so
export LD_LIBRARY_PATH := $(CURDIR)/stubs

stubs/lib%.so: stubs/shell32.c
	gcc -shared -fPIC -o $@ $< -lgdiplus

test: $(STUBS)
	dotnet test tests

run: $(STUBS)
	dotnet build src -v q --nologo
	mono src/bin/Debug/net48/icongen.exe $(ARGS)
